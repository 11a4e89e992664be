/*
 * Maps OrdemCompraItemProdutoEstoque to the ordemcompraitemprodutoestoque table in the public
 * schema, keyed on oce_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OrdemCompraItemProdutoEstoqueConfig : EntityTypeConfiguration<OrdemCompraItemProdutoEstoque>
    {
        public OrdemCompraItemProdutoEstoqueConfig()
        {
            ToTable("ordemcompraitemprodutoestoque", "public");
            HasKey(o => o.oce_id);

            // ocp_id is NOT NULL, so each row must carry that value when saved.
            Property(o => o.ocp_id).IsRequired();

            // The database fills oce_id on insert, and Entity Framework reads it back after
            // saving.
            Property(o => o.oce_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
