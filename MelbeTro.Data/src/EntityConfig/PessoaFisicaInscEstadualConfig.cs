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
            
            // Both parts of the registration value object are mapped to named columns, the number
            // with at most 18 characters. Nullability belongs to the shared InscricaoEstadual type,
            // which other entities keep optional, so it is not required here either.
            Property(p => p.pie_inscricaoestadual.NumeroInscricaoEstadual).HasColumnName("pie_inscricaoestadual").HasMaxLength(18);
            Property(p => p.pie_inscricaoestadual.UfEstado).HasColumnName("pie_inscricaoestadual_ufestado");
            Property(p => p.pie_ativo).IsRequired();
            Property(p => p.codigo_integracao).HasMaxLength(100);
            Property(p => p.pie_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
