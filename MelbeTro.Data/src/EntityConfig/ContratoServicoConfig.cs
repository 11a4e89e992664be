/*
 * Maps ContratoServico to the contratoservico table in the public schema, keyed by an identity
 * cts_id, with several required columns and an observation of at most 500 characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ContratoServicoConfig : EntityTypeConfiguration<ContratoServico>
    {
        public ContratoServicoConfig()
            : base()
        {
            ToTable("contratoservico", "public");

            HasKey(c => c.cts_id);

            // loc_id and pes_id are both not null, so a contract row needs both ids before it can
            // be saved.
            Property(c => c.loc_id)
                .IsRequired();

            Property(c => c.pes_id)
                .IsRequired();

            // cts_diafaturamento, cts_diavencimento and cts_datainicio are not null, but no range
            // is enforced in this mapping, so any day value passes it.
            Property(c => c.cts_diafaturamento)
                .IsRequired();

            Property(c => c.cts_diavencimento)
                .IsRequired();

            Property(c => c.cts_datainicio)
                .IsRequired();

            Property(c => c.cts_observacao)
                .HasMaxLength(500);

            //AUTO-INCREMENT
            Property(c => c.cts_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
