/*
 * Maps PreVendaFormaPgto onto the table prevendaformapagto, whose name differs from the class
 * name. Each row has a required fpg_id, an optional value and a database-generated prf_id.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class PreVendaFormaPgtoConfig : EntityTypeConfiguration<PreVendaFormaPgto>
    {
        public PreVendaFormaPgtoConfig()
        {
            this.ToTable("prevendaformapagto", "public");

            this.HasKey(p => p.prf_id);

            this.Property(p => p.fpg_id).IsRequired();

            // Precision 18 with scale 2 keeps two decimals and up to 16 integer digits.
            this.Property(n => n.prf_valor).HasPrecision(18, 2);

            this.Property(p => p.prf_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
