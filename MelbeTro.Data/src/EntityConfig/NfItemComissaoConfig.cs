/*
 * Maps NfItemComissao to public.nfitemcomissao. Its key is a database-generated nic_id, and nfi_id
 * is kept as a separate required column. No relationship is configured in this class.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemComissaoConfig : EntityTypeConfiguration<NfItemComissao>
    {
        public NfItemComissaoConfig()
        {
            ToTable("nfitemcomissao", "public");

            HasKey(b => b.nic_id);

            Property(b => b.nfi_id)
                .IsRequired();
                
            // The database assigns nic_id on insert, so new entities need no key value.
            Property(b => b.nic_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
