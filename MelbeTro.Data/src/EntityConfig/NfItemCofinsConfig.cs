/*
 * Maps NfItemCofins to the table public.nfitemcofins for Entity Framework 6 and sets its text
 * lengths and decimal precisions. The row is an optional one-to-one dependent of NotaFiscalItem
 * and shares that item's key, nfi_id, so each item has at most one row here.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemCofinsConfig : EntityTypeConfiguration<NfItemCofins>
    {
        public NfItemCofinsConfig()
        {
            ToTable("nfitemcofins", "public");

            HasKey(n => n.nfi_id);

            Property(n => n.nco_cstcofins)
                .IsRequired()
                .HasMaxLength(2);

            Property(n => n.nco_valorbccofins)
                .HasPrecision(15, 2);

            // With (7, 4) only three digits are left before the decimal point, so the largest
            // value is 999.9999.
            Property(n => n.nco_perccofins)
                .HasPrecision(7, 4);

            Property(n => n.nco_valorcofins)
                .HasPrecision(15, 2);

            Property(n => n.nco_qtdevendida)
                .HasPrecision(16, 4);

            Property(n => n.nco_valoraliquotacofins)
                .HasPrecision(15, 2);

            // In a one-to-zero-or-one relationship the dependent's primary key is also its foreign
            // key, so nfi_id must match an existing item. With cascade off, this row has to be
            // deleted before its item.
            HasRequired(n => n.NotaFiscalItem)
                .WithOptional()
                .WillCascadeOnDelete(false);

            // The key comes from the parent item and is not generated, so nfi_id must be set
            // before insert.
            Property(n => n.nfi_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
