/*
 * Maps fiscal-operation settings to public.operacaofiscalconf, keyed by a generated ofc_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OperacaoFiscalConfConfig : EntityTypeConfiguration<OperacaoFiscalConf>
    {
        public OperacaoFiscalConfConfig()
        {
            ToTable("operacaofiscalconf", "public");
            HasKey(o => o.ofc_id);

            // pop_id and pop_valor are both strings of at most 10 characters, and only pop_valor
            // is required.
            Property(o => o.pop_id).HasMaxLength(10);
            Property(o => o.pop_valor)
                .IsRequired()
                .HasMaxLength(10);

            Property(o => o.ofc_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
