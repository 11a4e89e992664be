/*
 * Maps PaginaItemPlano to the paginaitemplano table in the public schema, keyed on a
 * database-generated pgn_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class PaginaItemPlanoConfig : EntityTypeConfiguration<PaginaItemPlano>
    {
        public PaginaItemPlanoConfig()
        {
            ToTable("paginaitemplano", "public");
            HasKey(p => p.pgn_id);

            // The name (200 characters) and the path (1000) are required. The permission text has
            // the same 1000-character cap but may be null.
            Property(p => p.pgn_nome).IsRequired().HasMaxLength(200);
            Property(p => p.pgn_caminho).IsRequired().HasMaxLength(1000);
            Property(p => p.pgn_permissao).HasMaxLength(1000);

            Property(p => p.pgn_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
