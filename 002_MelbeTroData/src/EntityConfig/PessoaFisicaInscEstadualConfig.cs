using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class PessoaFisicaInscEstadualConfig: EntityTypeConfiguration<PessoaFisicaInscEstadual>
    {
        public PessoaFisicaInscEstadualConfig()
        {
            ToTable("pessoafisicainscestadual", "public");

            HasKey(p => p.pie_id);
            
            // Both parts of the registration value object are mapped to named columns. The number
            // is required, with at most 18 characters.
            Property(p => p.pie_inscricaoestadual.NumeroInscricaoEstadual).HasColumnName("pie_inscricaoestadual").IsRequired().HasMaxLength(18);
            // The state is required here, unlike the company registration state in
            // PessoaJuridicaConfig.
            Property(p => p.pie_inscricaoestadual.UfEstado).HasColumnName("pie_inscricaoestadual_ufestado").IsRequired();
            Property(p => p.pie_ativo).IsRequired();
            Property(p => p.codigo_integracao).HasMaxLength(100);
            Property(p => p.pie_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
