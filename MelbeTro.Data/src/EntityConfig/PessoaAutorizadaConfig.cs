/*
 * Maps PessoaAutorizada to table pessoaautorizada in schema public, with pea_id as a
 * database-generated key and pea_codigodigital capped at 1500 characters.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class PessoaAutorizadaConfig: EntityTypeConfiguration<PessoaAutorizada>
    {
        public PessoaAutorizadaConfig()
        {
            ToTable("pessoaautorizada", "public");

            HasKey(l => l.pea_id);
            Property(l => l.pea_codigodigital).HasMaxLength(1500);
            Property(l => l.pea_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }                
    }
}
