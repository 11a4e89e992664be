/*
 * Maps NfItemIcms to public.nfitemicms as an optional one-to-one dependent of NotaFiscalItem keyed
 * by the shared nfi_id. It requires the origin and the two-character CST. The three percentage
 * columns are optional with four decimal places.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemIcmsConfig : EntityTypeConfiguration<NfItemIcms>
    {
        public NfItemIcmsConfig()
        {
            ToTable("nfitemicms", "public");
            
            HasKey(n => n.nfi_id);
            
            Property(n => n.nig_origemmercadoria)
                .IsRequired();

            Property(n => n.nig_cst)
                .IsRequired()
                .HasMaxLength(2);

            // Precision (15, 4) leaves 11 integer digits, so the largest value is
            // 99999999999.9999.
            Property(n => n.nig_percadremicms)
                .IsOptional()
                .HasPrecision(15, 4);

            Property(n => n.nig_percreducaobc)
                .IsOptional()
                .HasPrecision(15, 4);

            Property(n => n.nig_percreducaobcst)
                .IsOptional()
                .HasPrecision(15, 4);
            
            // nfi_id acts as both key and foreign key. With cascade off, the item cannot be
            // deleted while this row exists.
            HasRequired(n => n.NotaFiscalItem)
                .WithOptional()
                .WillCascadeOnDelete(false);
            
            // The key is assigned from the item and not generated.
            Property(n => n.nfi_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
