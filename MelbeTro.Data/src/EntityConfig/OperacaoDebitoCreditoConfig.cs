/*
 * Maps debit/credit operations to public.operacaodebitocredito, keyed by a generated odc_id, with
 * a required description and tax type.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OperacaoDebitoCreditoConfig : EntityTypeConfiguration<OperacaoDebitoCredito>
    {
        public OperacaoDebitoCreditoConfig()
        {
            ToTable("operacaodebitocredito", "public");
            HasKey(o => o.odc_id);

            Property(o => o.odc_descricao)
                .HasMaxLength(100)
                .IsRequired();

            Property(o => o.odc_tipoimposto)
                .IsRequired();

            // The CFOP value object is stored in a single odc_cfop column of up to 4 characters.
            // No IsRequired is set, so nullability follows the member's CLR type.
            Property(o => o.odc_cfop.CodigoCfop)
                .HasColumnName("odc_cfop")
                .HasMaxLength(4);

            Property(o => o.odc_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
