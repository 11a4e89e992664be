/*
 * Maps ProdutoUnidade to produtounidade with a pru_id key that the database generates, an ump_id
 * of up to 10 characters, and two required quantity fields.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoUnidadeConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<ProdutoUnidade>
    {
        public ProdutoUnidadeConfig()
        {
            this.ToTable("produtounidade", "public");
            this.HasKey(p => p.pru_id);
            // ump_id has no required rule, so it may be null.
            this.Property(p => p.ump_id).HasMaxLength(10);
            this.Property(p => p.pru_quantidade).IsRequired();
            this.Property(p => p.pru_qtdeunidadepadrao).IsRequired();
            this.Property(p => p.pru_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
