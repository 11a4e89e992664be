/*
 * Maps TipoProdutoSped to public.tipoprodutosped, keyed by tpi_id, with a required description of
 * up to 80 characters.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TipoProdutoSpedConfig : EntityTypeConfiguration<TipoProdutoSped>
    {
        public TipoProdutoSpedConfig()
        {
            this.ToTable("tipoprodutosped", "public");
            this.HasKey(tp => tp.tpi_id);
            // The 5-character cap shows the key is text, and with no generation option its value
            // comes with the entity on insert.
            this.Property(tp => tp.tpi_id).HasMaxLength(5);
            this.Property(tp => tp.tpi_descricao).IsRequired().HasMaxLength(80);
        }
    }
}
