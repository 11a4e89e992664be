/*
 * Maps AntecipacaoMovimento to the antecipacaomovimento table in the public schema. Its key is
 * database-generated, acf_id, date, value and reversal flag are required, and an optional
 * observation is limited to 100 characters.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class AntecipacaoMovimentoConfig : EntityTypeConfiguration<AntecipacaoMovimento>
    {
        public AntecipacaoMovimentoConfig()
        {
            ToTable("antecipacaomovimento", "public");

            HasKey(a => a.anm_id);
            Property(a => a.acf_id).IsRequired();
            Property(a => a.anm_dataquitacao).IsRequired();
            Property(a => a.anm_valor).IsRequired();
            Property(a => a.anm_estornado).IsRequired();
            // No IsRequired here, so the observation may be null, and any value is capped at 100
            // characters.
            Property(a => a.anm_observacao).HasMaxLength(100);
            // The database assigns anm_id on insert.
            Property(a => a.anm_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
