/*
 * Maps NfItemIcmsPartilha to public.nfitemicmspartilha, keyed by nfi_id. It requires the origin, a
 * two-character CST and a two-character UF column. No navigation to the item is configured in this
 * class.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemIcmsPartilhaConfig : EntityTypeConfiguration<NfItemIcmsPartilha>
    {
        public NfItemIcmsPartilhaConfig()
        {
            ToTable("nfitemicmspartilha", "public");
            
            HasKey(n => n.nfi_id);

            Property(n => n.nfp_origemmercadoria)
                .IsRequired();

            Property(n => n.nfp_cst)
                .IsRequired()
                .HasMaxLength(2);

            Property(n => n.nfp_uficmsst)
                .IsRequired()
                .HasMaxLength(2);
            
            // nfi_id is not generated, so the application must set it to the item's id before
            // insert.
            Property(n => n.nfi_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
