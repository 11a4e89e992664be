/*
 * Maps the StatusPedido entity to public.statuspedido. It needs a description of at most 40
 * characters and several required flags for active, invoice, edit, concluded and cancelled. It
 * also has an optional color of at most 10 characters and an optional link to a previous status in
 * the same table.
 */
namespace MelbeTro.Data.EntityConfig
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using MelbeTro.Domain.Entities;

    public class StatusPedidoConfig : EntityTypeConfiguration<StatusPedido>
    {
        public StatusPedidoConfig()
        {
            ToTable("statuspedido", "public");

            HasKey(sp => sp.stp_id);

            Property(sp => sp.stp_descricao).IsRequired().HasMaxLength(40);
            Property(sp => sp.stp_ativo).IsRequired();
            Property(sp => sp.stp_corstatus).HasMaxLength(10);
            Property(sp => sp.stp_permiteemissaonf).IsRequired();
            Property(sp => sp.stp_permiteeditarpedido).IsRequired();
            Property(sp => sp.stp_pedidoconcluido).IsRequired();
            Property(sp => sp.stp_pedidocancelado).IsRequired();
            Property(sp => sp.stp_pedidocancelado).IsRequired();

            // Indica que mais de uma coluna se refere a mesma tabela.
            // No caso abaixo stp_statusanterior se refere a tabela statuspedido.
            HasOptional(sp => sp.StatusAnterior)
            .WithMany()
            .HasForeignKey(i => i.stp_statusanterior);

            Property(sp => sp.stp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
