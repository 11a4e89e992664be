/*
 * Maps ClienteDescontoAntecipacao to the clientedescontoantecipacao table in the public schema,
 * with an identity key, a required order, client id and days-before-due count, and a percentage
 * stored with four decimals.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ClienteDescontoAntecipacaoConfig : EntityTypeConfiguration<ClienteDescontoAntecipacao>
    {
        public ClienteDescontoAntecipacaoConfig()
            : base()
        {
            ToTable("clientedescontoantecipacao", "public");

            HasKey(c => c.cda_id);

            Property(c => c.cda_ordem)
                .IsRequired();

            Property(c => c.cli_id)
                .IsRequired();

            // Precision (7, 4) holds values up to 999.9999, so 2.5 is stored as 2.5000.
            Property(c => c.cda_percentual)
                .HasPrecision(7, 4);

            Property(c => c.cda_diasantesvencimento)
                .IsRequired();

            //AUTO-INCREMENT
            Property(c => c.cda_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
