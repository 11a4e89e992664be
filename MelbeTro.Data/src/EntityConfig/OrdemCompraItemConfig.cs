/*
 * Maps OrdemCompraItem to the ordemcompraitem table in the public schema, keyed on a
 * database-generated ocp_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OrdemCompraItemConfig : EntityTypeConfiguration<OrdemCompraItem>
    {
        public OrdemCompraItemConfig()
        {
            ToTable("ordemcompraitem", "public");
            HasKey(o => o.ocp_id);

            // The quantity is a required decimal(15,3), so fractional quantities keep three
            // places.
            Property(o => o.ocp_quantidade).IsRequired().HasPrecision(15,3);

            Property(o => o.ocp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
