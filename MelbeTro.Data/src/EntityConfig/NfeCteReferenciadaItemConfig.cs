/*
 * Maps NfeCteReferenciadaItem onto public.nfectereferenciadaitem with a generated nri_id key and
 * required dfr_id, ntf_id and nfi_id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class NfeCteReferenciadaItemConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<NfeCteReferenciadaItem>
    {

        public NfeCteReferenciadaItemConfig()
        {
            this.ToTable("nfectereferenciadaitem", "public");

            this.HasKey(n => n.nri_id);

            this.Property(n => n.dfr_id)
                .IsRequired();

            this.Property(n => n.ntf_id)
                .IsRequired();

            this.Property(n => n.nfi_id)
                .IsRequired();

            this.Property(n => n.nfi_id_origem);

            // nfi_id_origem backs an optional link, so a row may have no origin item, while nfi_id
            // backs a required one; each link has its own inverse collection, so the framework
            // keeps the two relationships apart.
            this.HasOptional(d => d.NotaFiscalItemOrigem).WithMany(n => n.NfeCteReferenciadaItemOrigem).HasForeignKey(d => d.nfi_id_origem);
            this.HasRequired(d => d.NotaFiscalItem).WithMany(n => n.NfeCteReferenciadaItem).HasForeignKey(d => d.nfi_id);

            this.Property(n => n.nri_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }

    }
}
