/*
 * Maps fiscal operations to public.operacaofiscal with a generated ope_id key. A required
 * description and required flags select which taxes, retention and commission are calculated. The
 * configuration also holds presence indicator, price type, ctg_id and an optional 300-character
 * observation.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OperacaoFiscalConfig : EntityTypeConfiguration<OperacaoFiscal>
    {
        public OperacaoFiscalConfig()
        {
            ToTable("operacaofiscal", "public");
            HasKey(o => o.ope_id);

            Property(o => o.ope_descricao)
                .HasMaxLength(100)
                .IsRequired();

            Property(o => o.ope_ativo).IsRequired();

            // Each tax-calculation switch is non-null, so an insert must supply every one of them.
            Property(o => o.ope_calculaicms).IsRequired();
            Property(o => o.ope_calculaissqn).IsRequired();
            Property(o => o.ope_calculapiscofins).IsRequired();
            Property(o => o.ope_calculaipi).IsRequired();
            Property(o => o.ope_calculaicmsst).IsRequired();
            Property(o => o.ope_calcularetencao).IsRequired();

            // ctg_id is required, but no navigation or foreign-key constraint is configured for it
            // here.
            Property(o => o.ctg_id).IsRequired();

            Property(o => o.ope_indicadorpresenca).IsRequired();
            Property(o => o.ope_alteracontagerencial).IsRequired();

            Property(o => o.ope_calculacomissao).IsRequired();
            Property(o => o.ope_tipoprecoutilizar).IsRequired();

            Property(o => o.ope_observacao)
                .HasMaxLength(300);

            Property(o => o.ope_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
