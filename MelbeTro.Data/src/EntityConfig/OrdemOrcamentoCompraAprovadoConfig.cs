/*
 * Maps OrdemOrcamentoCompraAprovado to the ordemorcamentoocompraaprovado table in the public
 * schema, keyed on a database-generated oca_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OrdemOrcamentoCompraAprovadoConfig : EntityTypeConfiguration<OrdemOrcamentoCompraAprovado>
    {
        public OrdemOrcamentoCompraAprovadoConfig()
        {
            // The table name is not just the entity name in lower case, and editing it points the
            // mapping at a different table.
            ToTable("ordemorcamentoocompraaprovado", "public");
            HasKey(o => o.oca_id);

            Property(o => o.oca_dataaprovado).IsRequired();

            Property(o => o.oca_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
