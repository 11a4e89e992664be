/*
 * Maps ContratoServicoReajuste to the contratoservicoreajuste table with an identity csr_id, a
 * four-decimal percentage and an observation of at most 500 characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ContratoServicoReajusteConfig : EntityTypeConfiguration<ContratoServicoReajuste>
    {
        public ContratoServicoReajusteConfig()
            : base()
        {
            ToTable("contratoservicoreajuste", "public");

            HasKey(ip => ip.csr_id);

            Property(ip => ip.csr_id)
                .IsRequired();

            // Precision (15, 4) leaves eleven integer digits, so a percentage of 4.5 is stored as
            // 4.5000.
            Property(ip => ip.csr_percentual)
                .HasPrecision(15,4);

            Property(ip => ip.csr_observacao)
                .HasMaxLength(500);

            //AUTO-INCREMENT
            Property(h => h.csr_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
