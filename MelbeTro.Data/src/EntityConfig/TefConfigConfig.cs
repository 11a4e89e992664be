/*
 * Maps TefConfig to public.tefconfig. The pdv_id link, server address, store id and terminal id
 * are required, the text columns get length limits, and the database generates the key.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TefConfigConfig : EntityTypeConfiguration<TefConfig>
    {
        public TefConfigConfig()
        {
            this.ToTable("tefconfig", "public");
            this.HasKey(tef => tef.tef_id);

            this.Property(tef => tef.pdv_id).IsRequired();

            this.Property(tef => tef.tef_enderecoservidor).IsRequired();

            // Unlike the store and terminal ids, the pinpad message may be null; it is only capped
            // at 32 characters.
            this.Property(tef => tef.tef_mensagempinpad).HasMaxLength(32);

            this.Property(tef => tef.tef_idloja).HasMaxLength(8).IsRequired();

            this.Property(tef => tef.tef_idterminal).HasMaxLength(8).IsRequired();

            // No further settings are given here, so this column's type and nullability come from
            // Entity Framework conventions alone.
            this.Property(tef => tef.tef_devolvestringqrcode);

            this.Property(tef => tef.tef_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
