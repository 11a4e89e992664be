/*
 * Maps TabelaAnp to public.tabelaanp with a database-generated anp_id key. It requires anp_codigo
 * and anp_descricao (up to 130 characters) and puts length or precision limits on the other
 * columns.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
    
namespace MelbeTro.Data.EntityConfig
{
    public class TabelaAnpConfig : EntityTypeConfiguration<TabelaAnp>
    {
        public TabelaAnpConfig()
        {
            //Nome da Tabela
            ToTable("tabelaanp", "public");
            //Chave Primaria
            HasKey(f => f.anp_id);
            Property(f => f.anp_codigo).IsRequired();
            Property(f => f.anp_descricao).IsRequired().HasMaxLength(130);
            Property(f => f.anp_origemcomb).HasMaxLength(1);
            // Precision 16 with scale 6 allows ten digits before the point and six after.
            Property(f => f.anp_percbiocomb).HasPrecision(16,6);
            Property(f => f.anp_unitributada).HasMaxLength(10);
            Property(n => n.anp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
