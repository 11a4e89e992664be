/*
 * Maps EstadoAliquota onto public.estadoaliquota, with a required est_id and a required decimal
 * eal_aliquotaibs. It has the same shape as CidadeAliquotaConfig.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class EstadoAliquotaConfig : EntityTypeConfiguration<EstadoAliquota>
    {
        public EstadoAliquotaConfig()
        {
            this.ToTable("estadoaliquota", "public");

            this.HasKey(c => c.eal_id);

            this.Property(c => c.est_id).IsRequired();

            // Precision 5 with scale 2 caps the value at 999.99.
            this.Property(c => c.eal_aliquotaibs).IsRequired().HasPrecision(5, 2);

            this.Property(c => c.eal_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
