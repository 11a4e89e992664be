/*
 * Maps ContasEmailLocal onto public.contasemaillocal. The e-mail value object is stored in one
 * column. cel_usuario, cel_senha, loc_id, pem_id and cel_ativo are NOT NULL, and the key is
 * database-generated.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ContasEmailLocalConfig : EntityTypeConfiguration<ContasEmailLocal>
    {
        public ContasEmailLocalConfig()
        {
            ToTable("contasemaillocal", "public");

            HasKey(c => c.cel_id);

            // No IsRequired here, so this string column is created nullable. cel_usuario next to
            // it is NOT NULL with the same 254-character limit.
            Property(c => c.cel_enderecoemail.Endereco)
                .HasMaxLength(254)
                .HasColumnName("cel_enderecoemail");

            Property(c => c.cel_usuario)
                .IsRequired()
                .HasMaxLength(254);

            // cel_senha holds up to 120 characters and cannot be NULL.
            Property(c => c.cel_senha)
                .IsRequired()
                .HasMaxLength(120);

            Property(c => c.loc_id)
                .IsRequired();

            Property(c => c.pem_id)
                .IsRequired();
            
            Property(c => c.cel_ativo)
                .IsRequired();

            // Esta diretiva deve ser reservada para todas as  colunas tipo Autoincremento
            // para validar na gravação caso não seja inserido nenhum dado nesta coluna.
            Property(c => c.cel_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            
        }
    }
}
