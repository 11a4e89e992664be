/*
 * Maps NfItemExportacao to public.nfitemexportacao with its own database-generated key. Because
 * the key is not nfi_id, more than one row can refer to the same item through the required nfi_id
 * column. Text columns are capped at fixed lengths.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemExportacaoConfig : EntityTypeConfiguration<NfItemExportacao>
    {
        public NfItemExportacaoConfig()
        {
            ToTable("nfitemexportacao", "public");
            
            HasKey(n => n.nie_id);

            Property(n => n.nfi_id)
                .IsRequired();
                
            Property(n => n.nie_drawback)
                .IsRequired()
                .HasMaxLength(11);

            Property(n => n.nie_numeroregistroexportacao)
                .IsRequired()
                .HasMaxLength(12);

            // This is the only text column left optional, so it may be null but cannot exceed 44
            // characters.
            Property(n => n.nie_chavenfe)
                .HasMaxLength(44);
            Property(n => n.nie_qtdeitemexportacao)
                .IsRequired();

            // The database generates nie_id on insert.
            Property(n => n.nie_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
