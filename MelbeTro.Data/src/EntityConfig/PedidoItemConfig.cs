using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    /// <summary>
    /// Item of a sales order; the NCM value object is stored in the column pdi_ncm.
    /// </summary>
    public class PedidoItemConfig : EntityTypeConfiguration<PedidoItem>
    {
        public PedidoItemConfig()
        {
            ToTable("pedidoitem", "public");

            HasKey(p => p.pdi_id);
            Property(p => p.pdi_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(p => p.pdi_ncm.CodigoNcm).HasColumnName("pdi_ncm");
        }
    }
}
