/*
 * Maps BoletoMensagem onto public.boletomensagem, where each row holds one message line of up to
 * 100 characters tied to a bol_id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class BoletoMensagemConfig : EntityTypeConfiguration<BoletoMensagem>
    {
        public BoletoMensagemConfig()
        {
            ToTable("boletomensagem", "public");
            HasKey(b => b.bom_id);

            Property(b => b.bol_id).IsRequired();
            // bom_ordem is required, so every message row carries a position value.
            Property(b => b.bom_ordem).IsRequired();
            Property(b => b.bom_mensagem).HasMaxLength(100).IsRequired();

            Property(b => b.bom_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
