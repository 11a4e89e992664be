/*
 * Maps the TabelaCodigoReceitaIcms entity from the SPED fiscal namespace to
 * public.tabelacodigoreceitaicms. Unlike the TabelaCodigoIcmsRecolher54 mapping, its rows also
 * carry a required two-character tcr_uf column.
 */
namespace MelbeTro.Data.EntityConfig
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using MelbeTro.Domain.Entities.SPED.SpedFiscal;

    public class TabelaCodigoReceitaIcmsConfig : EntityTypeConfiguration<TabelaCodigoReceitaIcms>
    {
        public TabelaCodigoReceitaIcmsConfig()
        {
            ToTable("tabelacodigoreceitaicms", "public");

            HasKey(t => t.tcr_id);

            Property(t => t.tcr_uf).IsRequired().HasMaxLength(2);
            Property(t => t.tcr_descricao).IsRequired().HasMaxLength(500);
            // No unique constraint is declared here, so the same tcr_codigoreceita may appear on
            // several rows, for example with different tcr_uf values.
            Property(t => t.tcr_codigoreceita).IsRequired().HasMaxLength(15);

            Property(t => t.tcr_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
