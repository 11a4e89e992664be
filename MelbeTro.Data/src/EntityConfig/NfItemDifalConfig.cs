/*
 * Maps NfItemDifal to public.nfitemdifal, keyed by nfi_id. It requires six decimal columns, each
 * with precision (15, 2). No navigation or foreign-key relationship to the item is configured
 * here, unlike the COFINS and ICMS mappings.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemDifalConfig : EntityTypeConfiguration<NfItemDifal>
    {
        public NfItemDifalConfig()
        {
            ToTable("nfitemdifal", "public");
            
            HasKey(n => n.nfi_id);

            // Precision (15, 2) allows 13 integer digits and 2 decimal places, so the largest
            // value is 9999999999999.99. The same bounds apply to the rates below, so a rate keeps
            // two decimal places.
            Property(n => n.nid_bcufdestino)
                .HasPrecision(15, 2)
                .IsRequired();

            Property(n => n.nid_aliqinternaufdestino)
                .HasPrecision(15, 2)
                .IsRequired();

            Property(n => n.nid_aliqinterestadual)
                .HasPrecision(15, 2)
                .IsRequired();

            Property(n => n.nid_percprovisoriopartilha)
                .HasPrecision(15, 2)
                .IsRequired();

            Property(n => n.nid_valoricmufdestino)
                .HasPrecision(15, 2)
                .IsRequired();

            Property(n => n.nid_valoricmuforigem)
                .HasPrecision(15, 2)
                .IsRequired();
            
            // nfi_id is supplied by the application, not generated, so it must be set to the
            // item's id before insert.
            Property(n => n.nfi_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
