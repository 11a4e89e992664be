/*
 * Maps TabelaCreditoPresumido to tabelacreditopresumido, keyed by tcp_id. A row requires a
 * description of up to 350 characters and four indicator columns, and it holds a legal-reference
 * column capped at 500 and two rates at two decimals.
 */
#region

using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class TabelaCreditoPresumidoConfig : EntityTypeConfiguration<TabelaCreditoPresumido>
    {
        public TabelaCreditoPresumidoConfig()
        {
            ToTable("tabelacreditopresumido", "public");
            HasKey(f => f.tcp_id);
            Property(f => f.tcp_descricao).IsRequired().HasMaxLength(350);
            Property(f => f.tcp_leicomplementar).HasMaxLength(500);
            Property(f => f.tcp_aproprianf).IsRequired();
            Property(f => f.tcp_apropriaevento).IsRequired();
            Property(f => f.tcp_indcredpresibs).IsRequired();
            Property(f => f.tcp_indcredprescbs).IsRequired();
            // Precision 5 and scale 2 cap both rates at 999.99.
            Property(f => f.tcp_aliqcbs).HasPrecision(5, 2);
            Property(f => f.tcp_aliqibs).HasPrecision(5, 2);
        }
    }
}
