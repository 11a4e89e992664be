/*
 * Maps the TabelaAjuste53 entity from the SPED fiscal namespace to public.tabelaajuste53. Each row
 * holds a two-character taj_uf, a description of at most 500 characters and a code of at most 15.
 */
namespace MelbeTro.Data.EntityConfig
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using MelbeTro.Domain.Entities.SPED.SpedFiscal;

    public class TabelaAjuste53Config : EntityTypeConfiguration<TabelaAjuste53>
    {
        public TabelaAjuste53Config()
        {
            ToTable("tabelaajuste53", "public");

            HasKey(t => t.taj_id);

            Property(t => t.taj_uf).IsRequired().HasMaxLength(2);
            Property(t => t.taj_descricao).IsRequired().HasMaxLength(500);
            // No uniqueness is declared on taj_codigoajuste or taj_uf, so this mapping does not
            // block duplicate rows.
            Property(t => t.taj_codigoajuste).IsRequired().HasMaxLength(15);

            Property(t => t.taj_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
