/*
 * Maps NfItemFcp to public.nfitemfcp as an optional one-to-one dependent of NotaFiscalItem that
 * shares its key nfi_id. It gives all six value columns precision (15, 2) without making them
 * required.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemFcpConfig : EntityTypeConfiguration<NfItemFcp>
    {
        public NfItemFcpConfig()
        {
            ToTable("nfitemfcp", "public");
            
            HasKey(n => n.nfi_id);

            // Precision (15, 2) stores up to 9999999999999.99.
            Property(n => n.nif_vbcfcp)
                .HasPrecision(15, 2);

            Property(n => n.nif_vbcfcpst)
                .HasPrecision(15, 2);

            Property(n => n.nif_vbcfcpret)
                .HasPrecision(15, 2);

            Property(n => n.nif_vfcp)
                .HasPrecision(15, 2);

            Property(n => n.nif_vfcpst)
                .HasPrecision(15, 2);

            Property(n => n.nif_vfcpret)
                .HasPrecision(15, 2);

            // The dependent's primary key nfi_id is its foreign key to the item. Cascade is off,
            // so this row must be removed before the item is deleted.
            HasRequired(n => n.NotaFiscalItem)
                .WithOptional()
                .WillCascadeOnDelete(false);
            
            // The key is taken from the item, not generated.
            Property(n => n.nfi_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
