/*
 * Maps BoletoTexto onto public.boletotexto, where each row holds one text line of up to 100
 * characters tied to a bol_id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class BoletoTextoConfig : EntityTypeConfiguration<BoletoTexto>
    {
        public BoletoTextoConfig()
        {
            ToTable("boletotexto", "public");
            HasKey(b => b.bot_id);

            Property(b => b.bol_id).IsRequired();
            // bot_ordem is NOT NULL, so every text row has a position.
            Property(b => b.bot_ordem).IsRequired();
            Property(b => b.bot_texto).HasMaxLength(100).IsRequired();

            Property(b => b.bot_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
