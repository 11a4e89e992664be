/*
 * Maps the TabelaCodigoIcmsRecolher54 entity from the SPED fiscal namespace to
 * public.tabelacodigoicmsrecolher54, with an identity key, a required description of at most 500
 * characters and a required code.
 */
namespace MelbeTro.Data.EntityConfig
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using MelbeTro.Domain.Entities.SPED.SpedFiscal;

    public class TabelaCodigoIcmsRecolher54Config : EntityTypeConfiguration<TabelaCodigoIcmsRecolher54>
    {
        public TabelaCodigoIcmsRecolher54Config()
        {
            ToTable("tabelacodigoicmsrecolher54", "public");

            HasKey(t => t.tir_id);

            Property(t => t.tir_descricao).IsRequired().HasMaxLength(500);
            // The code is capped at three characters, so "123" fits but a four-character code
            // exceeds the column size.
            Property(t => t.tir_codigorecolhimento).IsRequired().HasMaxLength(3);

            Property(t => t.tir_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
