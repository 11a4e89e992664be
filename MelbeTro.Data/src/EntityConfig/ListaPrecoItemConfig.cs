/*
 * Maps ListaPrecoItem to table listaprecoitem in schema public, keyed by the identity column
 * lpi_id. It builds one unique composite index over ltp_id, pro_id and prg_id. It also sets a
 * required link to Produtos through pro_id, with cascading delete.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ListaPrecoItemConfig : EntityTypeConfiguration<ListaPrecoItem>
    {
        public ListaPrecoItemConfig()
        {
            ToTable("listaprecoitem", "public");
            HasKey(l => l.lpi_id);

            // All three IndexAttribute entries share one name, so they form a single unique index
            // with column order ltp_id, pro_id, prg_id. That blocks two rows with the same list,
            // product and prg_id.
            Property(l => l.ltp_id).IsRequired().HasColumnAnnotation("Index",
                new IndexAnnotation(new[] { new IndexAttribute("udx_ListaPrecoItem_lpt_id_pro_id_prg_id") { IsUnique = true, Order = 1 } }));
            Property(l => l.pro_id).IsRequired().HasColumnAnnotation("Index",
                new IndexAnnotation(new[] { new IndexAttribute("udx_ListaPrecoItem_lpt_id_pro_id_prg_id") { IsUnique = true, Order = 2 } }));
            // Precision 16 with scale 3 allows 13 integer digits and three decimals, for example
            // 1234.567.
            Property(l => l.lpi_valorvenda).IsRequired().HasPrecision(16, 3);
            Property(l => l.lpi_naocalculacomissao).IsRequired();
            Property(l => l.prg_id).HasColumnAnnotation("Index",
                new IndexAnnotation(new[] { new IndexAttribute("udx_ListaPrecoItem_lpt_id_pro_id_prg_id") { IsUnique = true, Order = 3 } }));
            Property(l => l.lpi_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            HasRequired(r => r.Produtos).WithMany(s => s.ListaPrecoItem).HasForeignKey(f => f.pro_id)
                //Exclui os itens da lista de preço caso o produto seja excluído
                .WillCascadeOnDelete(true);
        }
    }
}
