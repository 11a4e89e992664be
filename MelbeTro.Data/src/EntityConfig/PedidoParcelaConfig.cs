/*
 * Maps order installments to public.pedidoparcela. Each installment belongs to one PedidoFormaPgto
 * through pfp_id and carries a number and a required amount.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class PedidoParcelaConfig : EntityTypeConfiguration<PedidoParcela>
    {
        public PedidoParcelaConfig()
        {
            ToTable("pedidoparcela", "public");
            HasKey(p => p.prc_id);
            Property(p => p.pfp_id).IsRequired();
            Property(p => p.prc_numeroparcela).IsRequired();
            Property(p => p.prc_valor).IsRequired().HasPrecision(14, 2);
            // The relationship is required and cascades on delete, so deleting a PedidoFormaPgto
            // also deletes its installments.
            HasRequired(d => d.PedidoFormaPgto).WithMany(p => p.PedidoParcela).HasForeignKey(d => d.pfp_id).WillCascadeOnDelete(true)
;            Property(P => P.prc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
           
        }
    }
}
