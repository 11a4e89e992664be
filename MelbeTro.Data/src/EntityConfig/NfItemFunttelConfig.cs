/*
 * Maps NfItemFunttel to public.nfitemfunttel as an optional one-to-one extension of NotaFiscalItem
 * that shares its nfi_id key.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemFunttelConfig : EntityTypeConfiguration<NfItemFunttel>
    {
        public NfItemFunttelConfig()
        {
            ToTable("nfitemfunttel", "public");

            HasKey(c => c.nfi_id);

            Property(n => n.nfn_valorbc)
                .HasPrecision(15, 2);

            Property(n => n.nfn_percfunttel)
                .HasPrecision(7, 4);

            Property(n => n.nfn_valorfunttel)
                .HasPrecision(15, 2);

            // Each row here needs an existing NotaFiscalItem, while an item may have none; with
            // cascade delete off, this row must be removed before its item is deleted.
            HasRequired(n => n.NotaFiscalItem)
                .WithOptional()
                .WillCascadeOnDelete(false);

            // The key is not generated because it must equal the related NotaFiscalItem's key.
            Property(n => n.nfi_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
