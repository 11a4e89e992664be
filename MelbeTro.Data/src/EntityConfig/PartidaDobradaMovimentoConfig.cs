/*
 * Maps PartidaDobradaMovimento to the partidadobradamovimento table in the public schema, keyed on
 * a database-generated pdm_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class PartidaDobradaMovimentoConfig : EntityTypeConfiguration<PartidaDobradaMovimento>
    {
        public PartidaDobradaMovimentoConfig()
        {
            ToTable("partidadobradamovimento", "public");
            HasKey(p => p.pdm_id);
            // pdm_valor is NOT NULL and keeps the provider's default type and size.
            Property(p => p.pdm_valor).IsRequired();
            Property(p => p.pdm_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
