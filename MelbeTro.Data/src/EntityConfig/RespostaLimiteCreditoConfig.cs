/*
 * Maps the RespostaLimiteCredito entity to public.respostalimitecredito with a required qlc_id,
 * order, answer, add/subtract value and percentage. The class is internal, so it is visible only
 * inside this assembly.
 */
namespace MelbeTro.Data.EntityConfig
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using MelbeTro.Domain.Entities;

    internal class RespostaLimiteCreditoConfig : EntityTypeConfiguration<RespostaLimiteCredito>
    {
        public RespostaLimiteCreditoConfig()
        {
            ToTable("respostalimitecredito", "public");

            HasKey(a => a.rlc_id);

            Property(a => a.qlc_id).IsRequired();
            Property(a => a.rlc_ordem).IsRequired();
            Property(a => a.rlc_resposta).IsRequired();
            Property(a => a.rlc_somasubtrai).IsRequired();
            // Precision 15 with scale 4 keeps four decimal places and up to 11 integer digits, so
            // 12.3456 is stored exactly and 12.34567 is not.
            Property(a => a.rlc_percentual).IsRequired().HasPrecision(15, 4);

            // Identity key marked required; the database assigns it when new answers are added
            // to it.
            Property(a => a.rlc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity).IsRequired();

        }
    }
}
