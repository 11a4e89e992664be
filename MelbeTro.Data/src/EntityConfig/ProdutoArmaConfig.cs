/*
 * Entity Framework mapping for ProdutoArma in table produtoarma of schema public, limiting
 * paa_numeroserie and paa_cano to 15 characters and paa_descricao to 256.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoArmaConfig : EntityTypeConfiguration<ProdutoArma>
    {
        public ProdutoArmaConfig()
        {
            ToTable("produtoarma", "public");

            // The key is pro_id, not a paa_ column, and it is not marked as database-generated
            // here.
            HasKey(p => p.pro_id);
            Property(p => p.paa_numeroserie).HasMaxLength(15);
            Property(p => p.paa_cano).HasMaxLength(15);
            Property(p => p.paa_descricao).HasMaxLength(256);

        }
    }
}
