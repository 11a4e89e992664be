/*
 * Maps AliquotaSimplesNacional to the aliquotasimplesnacional table in the public schema. It has a
 * database-generated key, a required month and year, and a required two-decimal percentage.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class AliquotaSimplesNacionalConfig : EntityTypeConfiguration<AliquotaSimplesNacional>
    {
        public AliquotaSimplesNacionalConfig()
        {
            ToTable("aliquotasimplesnacional", "public");

            HasKey(a => a.asn_id);
            Property(a => a.asn_mes).IsRequired();
            Property(a => a.asn_ano).IsRequired();
            // Precision 5 with scale 2 allows three integer digits and two decimals, so the
            // largest value is 999.99 and 4.5 is stored as 4.50.
            Property(a => a.asn_percaliquota).HasPrecision(5, 2).IsRequired();
            // The database assigns asn_id on insert and EF reads the generated value back after
            // SaveChanges.
            Property(a => a.asn_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
