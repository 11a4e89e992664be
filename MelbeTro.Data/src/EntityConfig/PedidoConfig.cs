/*
 * Maps the Pedido entity to table pedido in schema public for Entity Framework 6. It sets the key,
 * the required columns and the column lengths. The order row carries its own address and telephone
 * columns, and each of them is required.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class PedidoConfig: EntityTypeConfiguration<Pedido>
    {
        public PedidoConfig()
        {
            ToTable("pedido", "public");

            HasKey(p => p.ped_id);
            Property(p => p.ped_numero).IsRequired();
            Property(p => p.ped_datainclusao).IsRequired();
            Property(p => p.ped_observacao).HasMaxLength(800);
            Property(p => p.ped_responsavelpedido).HasMaxLength(50);

            // CodigoCep sits inside the pes_cep object but is stored in a single column named
            // pes_cep, which holds at most 8 characters.
            Property(p => p.pes_cep.CodigoCep).HasColumnName("pes_cep").HasMaxLength(8).IsRequired();
            Property(p => p.pes_cidade).HasMaxLength(80).IsRequired();
            Property(p => p.pes_uf).HasMaxLength(2).IsRequired();
            Property(p => p.pes_bairro).HasMaxLength(50).IsRequired();
            Property(p => p.pes_nroestabelecimento).HasMaxLength(10).IsRequired();
            Property(p => p.pes_endereco).HasMaxLength(80).IsRequired();
            Property(p => p.pes_telefone).HasMaxLength(20).IsRequired();

            Property(p => p.ped_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
