/*
 * Maps IntegracaoBanco to table integracaobanco in schema public, keyed by a database-generated
 * int_id. It only sets column lengths for its string properties.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class IntegracaoBancoConfig : EntityTypeConfiguration<IntegracaoBanco>
    {
        public IntegracaoBancoConfig()
        {
            //**********************************
            //Configurações para a entidade IntegracaoBanco
            //**********************************

            this.ToTable("integracaobanco", "public");
            this.HasKey(p => p.int_id);

            // None of these strings is marked required. int_clienteid, int_clientesecret and
            // int_appkey allow 500 characters, int_clientetoken allows 1000, int_codigoacessoapi
            // allows 255 and int_senhacertificado allows 50.
            this.Property(p => p.int_clienteid)
                .HasMaxLength(500);

            this.Property(p => p.int_clientesecret)
                .HasMaxLength(500);

            this.Property(p => p.int_clientetoken)
                .HasMaxLength(1000);

            this.Property(p => p.int_appkey)
                .HasMaxLength(500);

            this.Property(p => p.int_codigoacessoapi)
                .HasMaxLength(255);

            this.Property(p => p.int_senhacertificado)
                .HasMaxLength(50);

            this.Property(p => p.int_id)
                .HasDatabaseGeneratedOption(
                   DatabaseGeneratedOption.Identity);
        }
    }
}
