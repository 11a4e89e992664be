/*
 * Maps ProdutoCombustivel to public.produtocombustivel, keyed by pro_id, and fixes the decimal
 * precision of six of its columns.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoCombustivelConfig : EntityTypeConfiguration<ProdutoCombustivel>
    {
        public ProdutoCombustivelConfig()
        {
            //Nome da Tabela
            ToTable("produtocombustivel", "public");
            //Chave Primaria
            HasKey(p => p.pro_id);
            // Precision 15 with scale 4 allows 11 digits before the point and 4 after, for example
            // 12345678901.1234.
            Property(p => p.prc_percgasnatural).HasPrecision(15,4);
            Property(p => p.prc_percglp).HasPrecision(15,4);
            Property(p => p.prc_percglpimportado).HasPrecision(15,4);
            Property(p => p.prc_percglpnacional).HasPrecision(15,4);
            Property(p => p.prc_qtdetemperatura).HasPrecision(15,4);
            Property(p => p.prc_valorpartida).HasPrecision(15,2);
            // The database does not generate pro_id, so the entity must have it set before insert.
            Property(p => p.pro_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None); //1:1 Associação
        }
    }
}
