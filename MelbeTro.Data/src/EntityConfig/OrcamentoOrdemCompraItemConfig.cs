/*
 * Maps OrcamentoOrdemCompraItem to the orcamentoordemcompraitem table in the public schema, keyed
 * on a database-generated oci_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OrcamentoOrdemCompraItemConfig : EntityTypeConfiguration<OrcamentoOrdemCompraItem>
    {
        public OrcamentoOrdemCompraItemConfig()
        {
            ToTable("orcamentoordemcompraitem", "public");
            HasKey(o => o.oci_id);
            // As a decimal(15,3), the total keeps three decimals and at most 12 integer digits,
            // and it may not be null.
            Property(o => o.oci_valortotal).IsRequired().HasPrecision(15,3);
            Property(o => o.oci_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
