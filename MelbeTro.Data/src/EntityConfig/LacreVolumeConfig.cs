/*
 * Maps LacreVolume to table lacrevolume in schema public, keyed by the identity column lac_id. The
 * nvl_id column is required, and lac_numero is required with at most 60 characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class LacreVolumeConfig : EntityTypeConfiguration<LacreVolume>
    {
        public LacreVolumeConfig()
        {
            ToTable("lacrevolume", "public");
            HasKey(l => l.lac_id);

            Property(l => l.nvl_id).IsRequired();
            Property(l => l.lac_numero).HasMaxLength(60).IsRequired();
            Property(l => l.lac_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
