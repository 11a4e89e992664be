/*
 * Maps Pais to the pais table in the public schema, keyed on a database-generated pse_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class PaisConfig : EntityTypeConfiguration<Pais>
    {
        public PaisConfig()
        {
            ToTable("pais", "public");
            HasKey(p => p.pse_id);

            Property(p => p.pse_nome).IsRequired();
            // The sigla takes at most 2 characters, the ISO sigla 3 and the postal format 30.
            Property(p => p.pse_sigla).IsRequired().HasMaxLength(2);
            Property(p => p.pse_siglaiso).HasMaxLength(3);
            Property(p => p.pse_formatocep).HasMaxLength(30);
            Property(p => p.pse_status).IsRequired();

            // Both codes are strings of up to 4 characters with no required rule.
            Property(p => p.pse_codigobacen).HasMaxLength(4);
            Property(p => p.pse_codigoddi).HasMaxLength(4);

            Property(p => p.pse_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
