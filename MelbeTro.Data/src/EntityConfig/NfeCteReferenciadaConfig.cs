/*
 * Maps NfeCteReferenciada to public.nfectereferenciada. Each row holds a required 44-character key
 * and a type. It belongs to one NotaFiscal through ntf_id, and it may point to an origin
 * NotaFiscal through the nullable ntf_id_origem.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfeCteReferenciadaConfig : EntityTypeConfiguration<NfeCteReferenciada>
    {
        public NfeCteReferenciadaConfig()
        {
            ToTable("nfectereferenciada", "public");

            HasKey(n => n.dfr_id);

            Property(n => n.dfr_chave)
                .IsRequired()
                .HasMaxLength(44);

            Property(n => n.ntf_id).IsRequired();
            Property(n => n.dfr_tipo).IsRequired();

            HasOptional(d => d.NotaFiscalOrigem)
                .WithMany(n => n.NfeCteReferenciadasOrigem)
                .HasForeignKey(d => d.ntf_id_origem);

            // Neither link sets cascade behaviour, so EF conventions decide it, and they cascade
            // required links like this one unless the context turns that convention off.
            HasRequired(d => d.NotaFiscal)
                .WithMany(n => n.NfeCteReferenciadas)
                .HasForeignKey(d => d.ntf_id);

            Property(n => n.dfr_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
