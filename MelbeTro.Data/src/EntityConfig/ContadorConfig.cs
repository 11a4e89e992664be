/*
 * Maps Contador onto public.contador with text limits on the name, address and contact columns.
 * Four value objects (e-mail, CPF, office CNPJ and CEP) are each stored as one named column. Name,
 * city, state, CPF and CEP are NOT NULL.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ContadorConfig : EntityTypeConfiguration<Contador>
    {
        public ContadorConfig()
        {
            ToTable("contador", "public");

            HasKey(c => c.con_id);

            Property(c => c.con_nome)
                .IsRequired()
                .HasMaxLength(100);

            Property(c => c.con_logradouro)
                .HasMaxLength(60);

            Property(c => c.con_cidade)
                .IsRequired()
                .HasMaxLength(60);

            // Two characters, the length of a Brazilian state abbreviation.
            Property(c => c.con_uf)
                .IsRequired()
                .HasMaxLength(2);

            Property(c => c.con_numerologradouro)
                .HasMaxLength(10);

            Property(c => c.con_bairro)
                .HasMaxLength(60);

            Property(c => c.con_complemento)
                .HasMaxLength(60);

            Property(c => c.con_numerocrc)
                .HasMaxLength(20);

            Property(c => c.con_telefone)
                .HasMaxLength(20);

            // Each value object is mapped through its inner member with HasColumnName, so it
            // occupies one column named after the entity property rather than EF's default
            // compound name.
            Property(c => c.con_email.Endereco)
                .HasMaxLength(254)
                .HasColumnName("con_email");

            // Eleven characters fit a CPF's digits without punctuation. IsRequired makes con_cpf
            // NOT NULL, unlike the office CNPJ below, which may be left empty.
            Property(c => c.con_cpf.Numero)
                .HasColumnName("con_cpf")
                .IsRequired()
                .HasMaxLength(11);

            // Fourteen characters fit a CNPJ's digits without punctuation.
            Property(c => c.con_cnpjescritorio.Numero)
                .HasColumnName("con_cnpjescritorio")
                .HasMaxLength(14);

            // Required like the CPF; eight characters fit a CEP without its hyphen.
            Property(c => c.con_cep.CodigoCep)
                .HasColumnName("con_cep")
                .IsRequired()
                .HasMaxLength(8);

            Property(c => c.con_ativo)
                .IsRequired();

            // Esta diretiva deve ser reservada para todas as  colunas tipo Autoincremento
            // para validar na gravação caso não seja inserido nenhum dado nesta coluna.
            Property(c => c.con_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }
    }
}
