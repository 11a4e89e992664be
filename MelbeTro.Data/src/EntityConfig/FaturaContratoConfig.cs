/*
 * Maps FaturaContrato to the faturacontrato table with an identity fac_id. Apart from two length
 * limits, every other column keeps Entity Framework's conventions.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class FaturaContratoConfig : EntityTypeConfiguration<FaturaContrato>
    {
        public FaturaContratoConfig()
            : base()
        {
            ToTable("faturacontrato", "public");

            HasKey(f => f.fac_id);

            // fac_mensagemerro holds up to 255 characters and fac_observacao up to 500.
            Property(f => f.fac_mensagemerro)
                .HasMaxLength(255);

            Property(f => f.fac_observacao)
                .HasMaxLength(500);

            //AUTO-INCREMENT
            Property(f => f.fac_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
