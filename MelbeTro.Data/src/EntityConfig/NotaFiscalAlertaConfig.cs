/*
 * Maps alert rows to the public.notafiscalalerta table. Each row gets a database-generated key, a
 * short required code, an optional message and a required link to a NotaFiscal through ntf_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NotaFiscalAlertaConfig : EntityTypeConfiguration<NotaFiscalAlerta>
    {
        public NotaFiscalAlertaConfig()
        {
            ToTable("notafiscalalerta", "public");
            HasKey(n => n.nfa_id);

            Property(n => n.nfa_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(n => n.loc_id)
                .IsRequired();

            Property(n => n.nfa_cstat)
                .IsRequired();

            Property(n => n.nfa_codigo)
                .HasMaxLength(4)
                .IsRequired();

            Property(n => n.nfa_mensagem)
                .HasMaxLength(255)
                .IsOptional();

            Property(n => n.nfa_datainclusao)
                .IsRequired();

            // Many alerts can point at one NotaFiscal, and NotaFiscal has no collection of them.
            // With cascade off, deleting a NotaFiscal that still has alerts is refused by the
            // foreign key, so its alerts must be removed first.
            HasRequired(n => n.NotaFiscal)
                .WithMany()
                .HasForeignKey(n => n.ntf_id)
                .WillCascadeOnDelete(false);
        }
    }
}
