/*
 * Maps SeguroAverbacao to seguroaverbacao with an identity avb_id. A row needs apl_id, a key of at
 * most 44 characters, a type, a status and avb_homologacao. The protocol, message, number and
 * return-code columns are only length-capped.
 */
#region

using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class SeguroAverbacaoConfig : EntityTypeConfiguration<SeguroAverbacao>
    {
        public SeguroAverbacaoConfig()
        {
            ToTable("seguroaverbacao", "public");
            HasKey(n => n.avb_id);
            Property(n => n.apl_id).IsRequired();
            Property(n => n.avb_chave).IsRequired().HasMaxLength(44);
            Property(n => n.avb_tipo).IsRequired();
            Property(n => n.avb_status).IsRequired();
            Property(n => n.avb_protocolo).HasMaxLength(60);
            // The message column allows up to 500 characters, so longer text must be shortened
            // before saving or validation fails.
            Property(n => n.avb_mensagem).HasMaxLength(500);
            Property(n => n.avb_numeroaverbacao).HasMaxLength(40);
            Property(n => n.avb_codigoretorno).HasMaxLength(10);
            Property(n => n.avb_homologacao).IsRequired();
            Property(e => e.avb_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
