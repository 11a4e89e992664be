/*
 * Maps BoletoDesconto to the boletodesconto table, keyed by an identity bds_id, with a required
 * order and limit date and fixed decimal precision for the percentage and the amount.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class BoletoDescontoConfig : EntityTypeConfiguration<BoletoDesconto>
    {
        public BoletoDescontoConfig()
            : base()
        {
            ToTable("boletodesconto", "public");

            HasKey(c => c.bds_id);

            Property(c => c.bds_ordem)
                .IsRequired();

            Property(c => c.bds_datalimite)
                .IsRequired();

            // Precision 7 with scale 4 leaves three integer digits, so the largest storable
            // percentage is 999.9999.
            Property(c => c.bds_percentual)
                .HasPrecision(7, 4);

            // Scale 2 keeps two decimal places, as in 1500.75.
            Property(c => c.bds_valor)
                .HasPrecision(18, 2);

            //AUTO-INCREMENT
            Property(b => b.bds_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
