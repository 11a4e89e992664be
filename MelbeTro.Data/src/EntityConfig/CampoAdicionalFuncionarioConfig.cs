/*
 * Maps CampoAdicionalFuncionario to the campoadicionalfuncionario table in the public schema, with
 * the same column rules as the other CampoAdicional mappings but the cfa_ prefix.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CampoAdicionalFuncionarioConfig : EntityTypeConfiguration<CampoAdicionalFuncionario>
    {
        public CampoAdicionalFuncionarioConfig()
        {
            ToTable("campoadicionalfuncionario", "public");

            HasKey(c => c.cfa_id);

            Property(c => c.cfa_linha).IsRequired();
            Property(c => c.cac_id).IsRequired();
            Property(c => c.cfa_coluna).IsRequired();
            Property(c => c.cfa_tamanho).IsRequired();
            // cfa_html must be present and fits at most 5000 characters.
            Property(c => c.cfa_html).IsRequired().HasMaxLength(5000);

            // cfa_id is an identity column, filled in by the database when a row is inserted.
            Property(c => c.cfa_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
