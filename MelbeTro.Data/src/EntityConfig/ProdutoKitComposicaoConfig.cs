/*
 * Maps kit composition rows to produtokitcomposicao, each holding two required foreign keys,
 * pro_id for ProdutoKit and pro_iditemkit for ItemKit, plus a quantity and a unit value.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoKitComposicaoConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<ProdutoKitComposicao>
    {
        public ProdutoKitComposicaoConfig()
        {
            this.ToTable("produtokitcomposicao", "public");
            this.HasKey(p => p.pkc_id);
            this.Property(p => p.pro_id).IsRequired();
            this.Property(p => p.pro_iditemkit).IsRequired();
            // Precision 15,2 allows up to 13 integer digits and 2 decimals, for example 1234.56;
            // the unit value below uses 16,3, which gives 13 integer digits and 3 decimals.
            this.Property(p => p.pkc_qtde).HasPrecision(15, 2).IsRequired();
            this.Property(p => p.pkc_valorunitario).HasPrecision(16, 3).IsRequired();
            //campos chave estrangeira

            this.HasRequired(d => d.ProdutoKit).WithMany()
                           .HasForeignKey(i => i.pro_id);

            this.HasRequired(d => d.ItemKit).WithMany()
                          .HasForeignKey(i => i.pro_iditemkit);

            this.Property(p => p.pkc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }
    }
}
