/*
 * Maps NfItemCofinsST to public.nfitemcofinsst as an optional one-to-one dependent of
 * NotaFiscalItem keyed by the item's nfi_id. It marks the three value columns as required and sets
 * no precision on them.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemCofinsSTConfig : EntityTypeConfiguration<NfItemCofinsST>
    {
        public NfItemCofinsSTConfig()
        {
            ToTable("nfitemcofinsst", "public");
            
            HasKey(n => n.nfi_id);

            Property(n => n.nct_valorbccofinsst)
                .IsRequired();

            Property(n => n.nct_perccofinsst)
                .IsRequired();

            Property(n => n.nct_valorcofinsst)
                .IsRequired();
            
            // nfi_id doubles as the foreign key to the item. Without cascade, the item can only be
            // deleted after this row is removed.
            HasRequired(n => n.NotaFiscalItem)
                .WithOptional()
                .WillCascadeOnDelete(false);
            
            // The key is copied from the item rather than generated, so it must be assigned before
            // saving.
            Property(n => n.nfi_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
