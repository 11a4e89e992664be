/*
 * Maps PedidoFormaPgto to table pedidoformapgto with a key the database generates. ped_id and
 * fpg_id must be set, while cpg_id may stay null.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class PedidoFormaPgtoConfig: EntityTypeConfiguration<PedidoFormaPgto>
    {
        public PedidoFormaPgtoConfig()
        {
            ToTable("pedidoformapgto", "public");

            HasKey(p => p.pfp_id);
            Property(p => p.ped_id).IsRequired();
            Property(p => p.fpg_id).IsRequired();
            Property(p => p.cpg_id).IsOptional();
            // Precision 14 with scale 2 allows values up to 999999999999.99.
            Property(p => p.pfp_valor).IsRequired().HasPrecision(14,2);
            Property(p => p.pfp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
