/*
 * Maps ProdutoEstoquePosicao to produtoestoqueposicao with a generated key, with pro_id,
 * pep_tiporegistro and pep_qtde required, and with fixed-scale decimals for quantity and the four
 * cost columns. No navigation is configured here.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoEstoquePosicaoConfig : EntityTypeConfiguration<ProdutoEstoquePosicao>
    {
        public ProdutoEstoquePosicaoConfig()
        {
            this.ToTable("produtoestoqueposicao", "public");

            this.HasKey(p => p.pep_id);

            this.Property(p => p.pro_id).IsRequired();
            this.Property(p => p.pep_tiporegistro).IsRequired();
            // Quantity keeps three decimals (16,3, up to 9999999999999.999), while each cost
            // column keeps six (16,6).
            this.Property(p => p.pep_qtde).HasPrecision(16, 3).IsRequired();
            this.Property(p => p.pep_valorcustomedio).HasPrecision(16, 6);
            this.Property(p => p.pep_custoultimacompra).HasPrecision(16, 6);
            this.Property(p => p.pep_custocomicms).HasPrecision(16, 6);
            this.Property(p => p.pep_custosemicms).HasPrecision(16, 6);

            this.Property(p => p.pep_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
