/*
 * Maps AliquotaBase to the aliquotabase table in the public schema. It has a database-generated
 * key, two required two-character columns for origin and destination, and a required decimal
 * percentage.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class AliquotaBaseConfig : EntityTypeConfiguration<AliquotaBase>
    {
        public AliquotaBaseConfig()
        {
            ToTable("aliquotabase", "public");

            HasKey(a => a.alb_id);
            Property(a => a.alb_uforigem).IsRequired().HasMaxLength(2);
            Property(a => a.alb_ufdestino).IsRequired().HasMaxLength(2);
            // Precision 7 with scale 4 allows three integer digits and four decimals, so the
            // largest value is 999.9999 and 18 is stored as 18.0000.
            Property(a => a.alb_percicms).HasPrecision(7, 4).IsRequired();
            // With Identity, the database assigns alb_id on insert and EF reads it back into the
            // entity, so a value set before saving is not written.
            Property(a => a.alb_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
