/*
 * Maps PercursoMdfe to table percursomdfe in schema public, keyed by a database-generated per_id.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class PercursoMdfeConfig : EntityTypeConfiguration<PercursoMdfe>
    {
        public PercursoMdfeConfig()
        {
            //**********************************
            //Configurações para a entidade PercursoMdfe
            //**********************************
            this.ToTable("percursomdfe", "public");
            this.HasKey(e => e.per_id);

            this.Property(e => e.est_id)
                .IsRequired();

            this.Property(e => e.mdf_id)
                .IsRequired();

            // est_id, mdf_id and per_sequencia are all required. Nothing here enforces uniqueness
            // or ordering of per_sequencia within an mdf_id.
            this.Property(e => e.per_sequencia)
                .IsRequired();

            this.Property(e => e.per_id)
                .HasDatabaseGeneratedOption(
                    DatabaseGeneratedOption.Identity);

        }
    }
}
