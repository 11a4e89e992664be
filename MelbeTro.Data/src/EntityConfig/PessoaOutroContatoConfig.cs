/*
 * Entity Framework mapping that stores PessoaOutroContato in table pessoaoutrocontato of schema
 * public, keyed by out_id, with out_descricao (up to 200 characters) and out_ativo required.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class PessoaOutroContatoConfig : EntityTypeConfiguration<PessoaOutroContato>
    {
        public PessoaOutroContatoConfig()
        {
            ToTable("pessoaoutrocontato", "public");
            HasKey(poc => poc.out_id);
            Property(poc => poc.out_descricao).IsRequired().HasMaxLength(200);
            Property(poc => poc.out_ativo).IsRequired();
            // The database generates out_id on insert.
            Property(poc => poc.out_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            
        }

    }
}
