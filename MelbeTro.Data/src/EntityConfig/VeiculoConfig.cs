/*
 * Maps Veiculo to public.veiculo with a database-generated vei_id key. It requires cid_id,
 * vei_modelo, vei_descricao and the five columns from vei_ativo through vei_tiporodado, and it
 * caps text lengths. The nested vei_inscricaoestadual value is mapped to a single column.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class VeiculoConfig : EntityTypeConfiguration<Veiculo>
    {
        public VeiculoConfig()
        {
            ToTable("veiculo", "public");
            HasKey(v => v.vei_id);

            Property(v => v.cid_id).IsRequired();

            Property(v => v.vei_anofabricacao).HasMaxLength(4);
            Property(v => v.vei_anomodelo).HasMaxLength(4);
            Property(v => v.vei_renavan).HasMaxLength(14);
            Property(v => v.vei_placa).HasMaxLength(7);
            Property(v => v.vei_modelo).IsRequired().HasMaxLength(100);
            Property(v => v.vei_descricao).IsRequired().HasMaxLength(100);

            Property(v => v.vei_ativo).IsRequired();
            Property(v => v.vei_terceiros).IsRequired();
            Property(v => v.vei_reboque).IsRequired();
            Property(v => v.vei_tipocarroceria).IsRequired();
            Property(v => v.vei_tiporodado).IsRequired();

            // These three calls set no facets, so the columns keep the EF convention defaults.
            Property(v => v.vei_tara);
            Property(v => v.vei_capacidadekg);
            Property(v => v.vei_capacidadem3);

            // vei_inscricaoestadual is a nested value. HasColumnName stores its
            // NumeroInscricaoEstadual in the column vei_inscricaoestadual instead of the
            // convention name vei_inscricaoestadual_NumeroInscricaoEstadual, capped at 18
            // characters.
            Property(v => v.vei_inscricaoestadual.NumeroInscricaoEstadual).HasMaxLength(18).HasColumnName("vei_inscricaoestadual");
            Property(v => v.vei_nomeproprietario).HasMaxLength(80);
            Property(v => v.vei_cpfcnpj).HasMaxLength(14);
            Property(v => v.vei_uf).HasMaxLength(2);
            Property(v => v.vei_codigoantt).HasMaxLength(8);

            Property(m => m.vei_taf).HasMaxLength(12);
            Property(m => m.vei_nroregestadual).HasMaxLength(25);

            Property(v => v.vei_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
