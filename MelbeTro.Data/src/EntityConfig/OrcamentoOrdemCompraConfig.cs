/*
 * Maps OrcamentoOrdemCompra to the orcamentoordemcompra table in the public schema, with ooc_id
 * generated by the database.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OrcamentoOrdemCompraConfig : EntityTypeConfiguration<OrcamentoOrdemCompra>
    {
        public OrcamentoOrdemCompraConfig()
        {
            ToTable("orcamentoordemcompra", "public");
            HasKey(o => o.ooc_id);
            // The inclusion date and delivery term are NOT NULL, and the observation column holds
            // up to 800 characters.
            Property(o => o.ooc_datainclusao).IsRequired();
            Property(o => o.ooc_prazoentrega).IsRequired();
            Property(o => o.ooc_observacao).HasMaxLength(800);
            Property(o => o.ooc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
