/*
 * Maps TabelaAnpPercentual to public.tabelaanppercentual with a database-generated ape_id key.
 * Each row needs an anp_id and an ape_adremicms value.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
namespace MelbeTro.Data.EntityConfig
{
    public class TabelaAnpPercentualConfig : EntityTypeConfiguration<TabelaAnpPercentual>
    {
        public TabelaAnpPercentualConfig()
        {
            //Nome da Tabela
            ToTable("tabelaanppercentual", "public");
            //Chave Primaria
            HasKey(f => f.ape_id);
            Property(f => f.anp_id).IsRequired();
            // This is a required decimal with scale 6, so it holds up to ten integer digits, for
            // example 1.234567.
            Property(f => f.ape_adremicms).IsRequired().HasPrecision(16, 6);
            Property(n => n.ape_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
