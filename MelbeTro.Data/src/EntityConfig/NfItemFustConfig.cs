/*
 * Maps NfItemFust to public.nfitemfust as an optional one-to-one extension of NotaFiscalItem that
 * shares its nfi_id key.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemFustConfig : EntityTypeConfiguration<NfItemFust>
    {
        public NfItemFustConfig()
        {
            ToTable("nfitemfust", "public");

            HasKey(c => c.nfi_id);

            Property(n => n.nfu_valorbc)
                .HasPrecision(15, 2);

            Property(n => n.nfu_percfust)
                .HasPrecision(7, 4);

            Property(n => n.nfu_valorfust)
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
