/*
 * Maps ProdutoLoteMovimento to produtolotemovimento. A movement row has a generated key, required
 * prl_id and loc_id, a quantity and an optional note of up to 150 characters.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoLoteMovimentoConfig : EntityTypeConfiguration<ProdutoLoteMovimento>
    {
        public ProdutoLoteMovimentoConfig()
        {
            this.ToTable("produtolotemovimento", "public");

            this.HasKey(p => p.plm_id);

            this.Property(p => p.prl_id).IsRequired();
            this.Property(p => p.loc_id).IsRequired();
            // Precision 15,3 allows twelve integer digits and three decimals, for example 2.125.
            this.Property(p => p.plm_qtde).HasPrecision(15, 3);

            this.Property(p => p.plm_observacao).HasMaxLength(150);

            this.Property(p => p.plm_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
