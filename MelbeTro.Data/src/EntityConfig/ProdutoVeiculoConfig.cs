/*
 * Maps ProdutoVeiculo to produtoveiculo, keyed by pro_id, with pve_operacao required and each
 * other configured field given only a maximum length.
 */
namespace MelbeTro.Data.EntityConfig
{
    using MelbeTro.Domain.Entities;
    using System.ComponentModel.DataAnnotations.Schema;

    public class ProdutoVeiculoConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<ProdutoVeiculo>
    {
        public ProdutoVeiculoConfig()
        {
            this.ToTable("produtoveiculo", "public");
            // The key is pro_id itself, so the table holds at most one row for each pro_id value.
            this.HasKey(p => p.pro_id);
            this.Property(p => p.pve_operacao).IsRequired();
            // These widths cap the stored value, and no required rule is set, so null is accepted;
            // an 18-character pve_chassi, for example, exceeds its limit of 17.
            this.Property(p => p.pve_chassi).HasMaxLength(17);
            this.Property(p => p.pve_codigocor).HasMaxLength(4);
            this.Property(p => p.pve_descricaocor).HasMaxLength(40);
            this.Property(p => p.pve_potencia).HasMaxLength(4);
            this.Property(p => p.pve_cilindradas).HasMaxLength(4);
            this.Property(p => p.pve_pesoliquido).HasMaxLength(9);
            this.Property(p => p.pve_pesobruto).HasMaxLength(9);
            this.Property(p => p.pve_numeroserie).HasMaxLength(9);
            this.Property(p => p.pve_tipocombustivel).HasMaxLength(2);
            this.Property(p => p.pve_numeromotor).HasMaxLength(21);
            this.Property(p => p.pve_cmt).HasMaxLength(9);
            this.Property(p => p.pve_distanciaeixos).HasMaxLength(4);
            this.Property(p => p.pve_anomodelo).HasMaxLength(4);
            this.Property(p => p.pve_anofabricacao).HasMaxLength(4);
            // pve_tipopintura and pve_chassiremarcado each hold at most one character.
            this.Property(p => p.pve_tipopintura).HasMaxLength(1);
            this.Property(p => p.pve_tipoveiculo).HasMaxLength(2);
            this.Property(p => p.pve_chassiremarcado).HasMaxLength(1);
            this.Property(p => p.pve_codigomarcamodelo).HasMaxLength(6);
            this.Property(p => p.pve_codigocordenatram).HasMaxLength(2);
        }
    }
}
