/*
 * Maps the ClasseItemCom entity to the public.classeitemcom table through Entity Framework's
 * fluent configuration, with cic_id as a key the database generates.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ClasseItemComConfig : EntityTypeConfiguration<ClasseItemCom>
    {
        public ClasseItemComConfig()
        {
            ToTable("classeitemcom", "public");

            HasKey(c => c.cic_id);

            // Codes are capped at seven characters and descriptions at 200.
            Property(c => c.cic_codigo)
                .HasMaxLength(7);

            Property(c => c.cic_descricao)
                .HasMaxLength(200);

            Property(c => c.cic_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
