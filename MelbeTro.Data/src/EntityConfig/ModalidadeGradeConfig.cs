/*
 * Maps ModalidadeGrade to public.modalidadegrade with a required description of up to 50
 * characters, a nullable mgp_imprimenaetiqueta column and a database-generated mgp_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ModalidadeGradeConfig : EntityTypeConfiguration<ModalidadeGrade>
    {
        public ModalidadeGradeConfig()
        {
            ToTable("modalidadegrade", "public");
            HasKey(mg => mg.mgp_id);

            Property(mg => mg.mgp_descricao)
                    .HasMaxLength(50)
                    .IsRequired();
            
            Property(mg => mg.mgp_imprimenaetiqueta).IsOptional();

            Property(mg => mg.mgp_id)
                    .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // The link to Modalidade is optional, so mgp_modalidade may be null. Calling
            // WithMany() with no argument gives Modalidade no collection of these rows.
            HasOptional(mg => mg.Modalidade)
                .WithMany()
                .HasForeignKey(i => i.mgp_modalidade);
        }
    }
}
