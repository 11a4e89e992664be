/*
 * Maps CidadeAliquota onto public.cidadealiquota with a required cid_id, a required decimal
 * cal_aliquotaibs and a database-generated key.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class CidadeAliquotaConfig : EntityTypeConfiguration<CidadeAliquota>
    {
        public CidadeAliquotaConfig()
        {
            this.ToTable("cidadealiquota", "public");

            this.HasKey(c => c.cal_id);

            this.Property(c => c.cid_id).IsRequired();

            // Precision 5 with scale 2 leaves three integer digits, so the largest value is
            // 999.99.
            this.Property(c => c.cal_aliquotaibs).IsRequired().HasPrecision(5, 2);

            this.Property(c => c.cal_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
