/*
 * Maps Parcelamento to the parcelamento table in the public schema, keyed on a database-generated
 * pcl_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ParcelamentoConfig : EntityTypeConfiguration<Parcelamento>
    {
        public ParcelamentoConfig()
        {
            ToTable("parcelamento", "public");
            HasKey(p => p.pcl_id);
            // cpg_id, the number, the day count and the percentage are all NOT NULL, so each row
            // must define them.
            Property(p => p.cpg_id).IsRequired();
            Property(p => p.pcl_numeroparcela).IsRequired();
            Property(p => p.pcl_numerodias).IsRequired();
            Property(p => p.pcl_percparcela).IsRequired();
            Property(p => p.pcl_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
