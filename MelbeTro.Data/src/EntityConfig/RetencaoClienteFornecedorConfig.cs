/*
 * Maps RetencaoClienteFornecedor to public.retencaoclientefornecedor with a database-generated
 * rcf_id key and a required tar_id.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
namespace MelbeTro.Data.EntityConfig
{
    public class RetencaoClienteFornecedorConfig : EntityTypeConfiguration<RetencaoClienteFornecedor>
    {
        public RetencaoClienteFornecedorConfig()
        {
            //Nome da Tabela
            ToTable("retencaoclientefornecedor", "public");
            //Chave Primaria
            HasKey(f => f.rcf_id);
            Property(f => f.tar_id).IsRequired();
            // cli_id, for_id and pro_id are all optional, and nothing here requires any of them to
            // be set.
            Property(f => f.cli_id).IsOptional();
            Property(f => f.for_id).IsOptional();
            Property(f => f.pro_id).IsOptional();
            // Precision 7 with scale 4 allows values up to 999.9999, so a value such as 1000 does
            // not fit.
            Property(f => f.rcf_percentuaretencao).IsOptional().HasPrecision(7, 4);
            Property(f => f.rcf_definicaomercadoria).IsOptional();
            Property(f => f.rcf_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
