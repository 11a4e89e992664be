/*
 * Maps TaxasCartaoCreditoParcelado to public.taxascartaocreditoparcelado, with a
 * database-generated key and a fixed-precision rate column.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TaxasCartaoCreditoParceladoConfig : EntityTypeConfiguration<TaxasCartaoCreditoParcelado>
    {
        public TaxasCartaoCreditoParceladoConfig()
        {
            this.ToTable("taxascartaocreditoparcelado", "public");
            this.HasKey(c => c.tcp_id);
            // Precision 7 with scale 4 leaves three integer digits, so the largest rate that fits
            // is 999.9999.
            this.Property(c => c.tcp_taxa).HasPrecision(7, 4);
            this.Property(c => c.tcp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }

    }
}
