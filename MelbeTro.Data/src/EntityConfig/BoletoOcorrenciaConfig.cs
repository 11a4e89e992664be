/*
 * Maps BoletoOcorrencia onto public.boletoocorrencia, keyed by boc_id, which the database
 * generates on insert.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class BoletoOcorrenciaConfig : EntityTypeConfiguration<BoletoOcorrencia>
    {
        public BoletoOcorrenciaConfig()
        {
            this.ToTable("boletoocorrencia", "public");

            this.HasKey(b => b.boc_id);

            // boc_observacao is a non-nullable column of at most 50 characters.
            this.Property(b => b.boc_observacao).IsRequired().HasMaxLength(50);

            this.Property(b => b.boc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
