/*
 * Maps delivery data for a NotaFiscal to public.notafiscalentrega, with at most one row per nota
 * sharing its ntf_id. The recipient's document, name and address are plain columns. The state
 * registration and e-mail value objects are flattened into named columns.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NotaFiscalEntregaConfig : EntityTypeConfiguration<NotaFiscalEntrega>
    {
        public NotaFiscalEntregaConfig()
        {
            ToTable("notafiscalentrega", "public");
            HasKey(n => n.ntf_id);

            // This is a one-to-zero-or-one link, so ntf_id is both this table's key and the
            // foreign key to NotaFiscal. Cascade is off, so a NotaFiscal with a delivery row
            // cannot be deleted until that row is gone.
            HasRequired(n => n.NotaFiscal)
            .WithOptional()
            .WillCascadeOnDelete(false);

            // The key is not generated, because it must carry the owning NotaFiscal's ntf_id, so
            // the caller sets it before insert.
            Property(n => n.ntf_id).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);

            Property(n => n.cep_id).IsRequired();

            // By convention this complex member's column would be named
            // nfd_inscestadual_NumeroInscricaoEstadual; HasColumnName keeps the shorter name.
            Property(v => v.nfd_inscestadual.NumeroInscricaoEstadual)
                .HasColumnName("nfd_inscestadual")
                .HasMaxLength(18)
                .IsOptional();

            Property(v => v.nfd_inscestadual.UfEstado)
                .HasColumnName("nfd_inscestadual_UfEstado")
                .HasMaxLength(2)
                .IsOptional();

            Property(n => n.nfd_cnpjcpf)
                .HasMaxLength(14)
                .IsRequired();

            Property(n => n.nfd_nome)
                .HasMaxLength(60)
                .IsRequired();

            Property(n => n.nfd_logradouro)
                .HasMaxLength(60)
                .IsOptional();

            Property(n => n.nfd_numero)
                .HasMaxLength(60)
                .IsOptional();

            Property(n => n.nfd_complemento)
                .HasMaxLength(60)
                .IsOptional();

            Property(n => n.nfd_bairro)
                .HasMaxLength(60)
                .IsOptional();

            Property(n => n.nfd_fone)
               .HasMaxLength(20)
               .IsOptional();

            // 254 is the usual maximum length of an address.
            Property(n => n.nfd_email.Endereco)
                .HasColumnName("nfd_email")
                .HasMaxLength(254);
        }
    }
}
