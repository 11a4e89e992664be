/*
 * Maps PessoaEndereco to table pessoaendereco in schema public. It caps the lengths of its text
 * columns and requires the active and main-address flags, and the database generates pee_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class PessoaEnderecoConfig: EntityTypeConfiguration<PessoaEndereco>
    {
        public PessoaEnderecoConfig()
        {
            ToTable("pessoaendereco", "public");
            
            HasKey(pe => pe.pee_id);
            Property(pe => pe.pee_complemento).HasMaxLength(200);
            Property(pe => pe.pee_localreferencia).HasMaxLength(200);
            Property(pe => pe.pee_ativo).IsRequired();
            Property(pe => pe.pee_enderecoprincipal).IsRequired();
            Property(pe => pe.pee_numero).HasMaxLength(15);
            // Latitude and longitude each hold at most 20 characters.
            Property(pe => pe.pee_latitude).HasMaxLength(20);
            Property(pe => pe.pee_longitude).HasMaxLength(20);                      
            // codigo_integracao has the same 100-character limit it has on the other person
            // tables.
            Property(pe => pe.codigo_integracao).HasMaxLength(100);                      
            Property(pe => pe.pee_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
