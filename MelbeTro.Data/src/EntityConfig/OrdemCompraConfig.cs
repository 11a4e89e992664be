/*
 * Maps OrdemCompra to the ordemcompra table in the public schema, with a database-generated orc_id
 * key.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OrdemCompraConfig : EntityTypeConfiguration<OrdemCompra>
    {
        public OrdemCompraConfig()
        {
            ToTable("ordemcompra", "public");
            HasKey(o => o.orc_id);

            // The inclusion date, maximum term and status are NOT NULL, and the observation is
            // capped at 500 characters.
            Property(o => o.orc_datainclusao).IsRequired();
            Property(o => o.orc_prazomaximo).IsRequired();
            Property(o => o.orc_observacao).HasMaxLength(500);
            Property(o => o.orc_status).IsRequired();

            Property(o => o.orc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
