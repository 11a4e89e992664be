/*
 * Maps TabelaRetencao to public.tabelaretencao, keyed by tar_id, and requires emp_id,
 * tar_tiporetencao and a tar_descricao of up to 50 characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
namespace MelbeTro.Data.EntityConfig
{
    public class TabelaRetencaoConfig : EntityTypeConfiguration<TabelaRetencao>
    {
        public TabelaRetencaoConfig()
        {
            //Nome da Tabela
            ToTable("tabelaretencao", "public");
            //Chave Primaria
            HasKey(f => f.tar_id);
            Property(f => f.emp_id).IsRequired();
            // This column is optional with precision 7 and scale 4, so it holds at most 999.9999,
            // the same limit as rcf_percentuaretencao.
            Property(f => f.tar_percentuaretencao).IsOptional().HasPrecision(7,4);
            Property(f => f.tar_tiporetencao).IsRequired();
            Property(f => f.tar_descricao).IsRequired().HasMaxLength(50);
        }
    }
}
