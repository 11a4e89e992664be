/*
 * Maps TabelaCbenef to public.tabelacbenef with a database-generated cbf_id key. It requires a
 * cbf_codigo of up to 10 characters and two descriptions of up to 500 characters each.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
namespace MelbeTro.Data.EntityConfig
{
    public class TabelaCbenefConfig : EntityTypeConfiguration<TabelaCbenef>
    {
        public TabelaCbenefConfig()
        {
            //Nome da Tabela
            ToTable("tabelacbenef", "public");
            //Chave Primaria
            HasKey(f => f.cbf_id);
            Property(f => f.cbf_codigo).HasMaxLength(10).IsRequired();
            Property(f => f.cbf_descricao).IsRequired().HasMaxLength(500);
            Property(f => f.cbf_descricaonfae).IsRequired().HasMaxLength(500);
            // cbf_uf is not required and is capped at two characters.
            Property(f => f.cbf_uf).HasMaxLength(2);
            Property(n => n.cbf_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
