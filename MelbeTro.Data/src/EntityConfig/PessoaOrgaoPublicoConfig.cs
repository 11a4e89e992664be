/*
 * Entity Framework mapping that stores PessoaOrgaoPublico in table pessoaorgaopublico of schema
 * public, keyed by database-generated pop_id, with required pop_nome and pej_id and length limits
 * on the text columns.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class PessoaOrgaoPublicoConfig : EntityTypeConfiguration<PessoaOrgaoPublico>
    {
        public PessoaOrgaoPublicoConfig()
        {
            ToTable("pessoaorgaopublico", "public");
            HasKey(po => po.pop_id);
            Property(po => po.pop_nome).IsRequired().HasMaxLength(100);
            Property(po => po.pej_id).IsRequired();
            Property(po => po.pop_observacao).HasMaxLength(500);
            // pop_cep is a complex type; its CodigoCep property is flattened into a column named
            // pop_cep, required and at most 8 characters.
            Property(po => po.pop_cep.CodigoCep).HasColumnName("pop_cep").IsRequired().HasMaxLength(8);
            // In the same way, pop_email.Endereco is stored in an optional column named pop_email.
            Property(po => po.pop_email.Endereco).HasColumnName("pop_email").HasMaxLength(254);
            Property(po => po.pop_endereco).HasMaxLength(100);
            Property(po => po.pop_bairro).HasMaxLength(50);
            Property(po => po.pop_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }

    }
}
