/*
 * Maps NfItemIcmsSimples to public.nfitemicmssimples as an optional one-to-one dependent of
 * NotaFiscalItem sharing its key nfi_id. It mirrors the NfItemIcms mapping, but the required code
 * column nis_csosn allows three characters instead of two.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemIcmsSimplesConfig : EntityTypeConfiguration<NfItemIcmsSimples>
    {
        public NfItemIcmsSimplesConfig()
        {
            ToTable("nfitemicmssimples", "public");
            
            HasKey(n => n.nfi_id);
            
            Property(n => n.nis_origemmercadoria)
                .IsRequired();

            Property(n => n.nis_csosn)
                .HasMaxLength(3)
                .IsRequired();

            // The percentage columns are nullable with precision (15, 4), giving a largest value
            // of 99999999999.9999.
            Property(n => n.nis_percadremicms)
                .IsOptional()
                .HasPrecision(15, 4);

            Property(n => n.nis_percreducaobcicms)
                .IsOptional()
                .HasPrecision(15, 4);

            Property(n => n.nis_percreducaobcst)
                .IsOptional()
                .HasPrecision(15, 4);
            
            // The shared key nfi_id is the foreign key. Cascade is off, so this row has to be
            // deleted before its item.
            HasRequired(n => n.NotaFiscalItem)
                .WithOptional()
                .WillCascadeOnDelete(false);
            
            // The key comes from the item, not the database.
            Property(n => n.nfi_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
