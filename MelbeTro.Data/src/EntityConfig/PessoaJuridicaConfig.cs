/*
 * Maps PessoaJuridica to table pessoajuridica in schema public. It flattens the CNPJ and
 * state-registration value objects into named columns and caps text lengths, and the database
 * generates pej_id on insert.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class PessoaJuridicaConfig: EntityTypeConfiguration<PessoaJuridica>
    {
        public PessoaJuridicaConfig()
        {
            ToTable("pessoajuridica", "public");

            HasKey(pj => pj.pej_id);
            // The CNPJ number is required, limited to 14 characters and stored in column pej_cnpj.
            Property(pj => pj.pej_cnpj.Numero).HasColumnName("pej_cnpj").IsRequired().HasMaxLength(14);
            Property(pj => pj.pej_inscricaoestadual.NumeroInscricaoEstadual).HasColumnName("pej_inscricaoestadual").HasMaxLength(18);
            // The registration's state goes to pej_inscricaoestadual_ufestado, next to the number
            // column, so both parts load back into one object.
            Property(pj => pj.pej_inscricaoestadual.UfEstado).HasColumnName("pej_inscricaoestadual_ufestado");
            Property(pj => pj.pej_inscricaomunicipal).HasMaxLength(30);
            Property(pj => pj.pej_nomefantasia).HasMaxLength(150);
            Property(pj => pj.pej_pessoacontato).HasMaxLength(150);
            Property(pj => pj.pej_emailpessoacontato).HasColumnName("pej_emailpessoacontato").HasMaxLength(254).IsOptional();
            Property(pj => pj.pej_baixadoreceita).IsRequired();
            Property(pj => pj.pej_naoimprimirduplicatas).IsRequired();
            Property(pj => pj.codigo_integracao).HasMaxLength(100);
            Property(pj => pj.pej_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
