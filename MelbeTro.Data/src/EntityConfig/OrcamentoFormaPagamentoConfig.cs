/*
 * Maps OrcamentoFormaPagamento to the orcamentoformapagamento table in the public schema for
 * Entity Framework, keyed on orf_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OrcamentoFormaPagamentoConfig : EntityTypeConfiguration<OrcamentoFormaPagamento>
    {
        public OrcamentoFormaPagamentoConfig()
        {
            ToTable("orcamentoformapagamento", "public");
            HasKey(o => o.orf_id);

            // fpg_id, cpg_id and both percentage columns are nullable, so a row may be stored
            // without them.
            Property(o => o.fpg_id).IsOptional();
            Property(o => o.cpg_id).IsOptional();
            Property(o => o.orf_percentualacrescimo).IsOptional();
            Property(o => o.orf_percentualdesconto).IsOptional();

            Property(o => o.orf_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
