/*
 * Maps Mensagem to public.mensagem and links every message to two users. The sender is set through
 * usu_id and appears in MensagensEnviadas, and the recipient is set through usu_destinatario and
 * appears in MensagensRecebidas.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class MensagemConfig : EntityTypeConfiguration<Mensagem>
    {
        public MensagemConfig()
        {
            ToTable("mensagem", "public");
            HasKey(m => m.msg_id);

            Property(m => m.msg_texto).IsRequired().HasMaxLength(800);
            Property(m => m.msg_datainclusao).IsRequired();
            Property(m => m.msg_lida).IsRequired();

            Property(g => g.msg_id)
                    .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // Cascade is off on both links, so deleting a user does not remove their messages, and
            // the foreign keys make that delete fail while messages still point at the user.
            HasRequired(m => m.Usuario)
                .WithMany(u => u.MensagensEnviadas)
                .HasForeignKey(m => m.usu_id)
                .WillCascadeOnDelete(false);

            HasRequired(m => m.Destinatario)
                .WithMany(u => u.MensagensRecebidas)
                .HasForeignKey(m=> m.usu_destinatario)
                .WillCascadeOnDelete(false);
        }
    }
}
