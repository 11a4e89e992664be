/*
 * Maps CentroCustoContaGerencial to the centrocustocontagerencial table in the public schema,
 * where each row requires both ccc_id and ctg_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CentroCustoContaGerencialConfig : EntityTypeConfiguration<CentroCustoContaGerencial>
    {
        public CentroCustoContaGerencialConfig()
        {
            ToTable("centrocustocontagerencial", "public");

            HasKey(c => c.ccg_id);

            Property(c => c.ccc_id).IsRequired();
            Property(c => c.ctg_id).IsRequired();
            // Precision 3 with scale 2 leaves one digit before the decimal point, so
            // ccg_percentualrateio can store values up to 9.99, for example 0.25 or 1.00.
            Property(c => c.ccg_percentualrateio).HasPrecision(3, 2);
            Property(c => c.ccg_percentualfixo).IsRequired();

            Property(c => c.ccg_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
