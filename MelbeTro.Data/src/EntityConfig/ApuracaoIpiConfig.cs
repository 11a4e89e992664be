/*
 * Maps the ApuracaoIpi entity with Entity Framework 6 onto the apuracaoipi table in the public
 * schema. Both period dates are required and the key is generated by the database.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ApuracaoIpiConfig : EntityTypeConfiguration<ApuracaoIpi>
    {
        public ApuracaoIpiConfig()
        {
            this.ToTable("apuracaoipi", "public");

            this.HasKey(a => a.ipi_id);

            // Both period bounds are non-nullable columns. This mapping sets no rule on how the
            // two dates relate to each other.
            this.Property(a => a.ipi_datainicioapuracao).IsRequired();

            this.Property(a => a.ipi_datafinalapuracao).IsRequired();

            // With Identity, the database assigns ipi_id on insert, so a value set before saving
            // is not sent.
            this.Property(a => a.ipi_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }

    }
}
