/*
 * Maps NfItemImpostoImportacao to public.nfitemimpostoimportacao, keyed by nfi_id. It gives four
 * value columns precision (15, 2). No relationship to the item is configured in this class.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemImpostoImportacaoConfig : EntityTypeConfiguration<NfItemImpostoImportacao>
    {
        public NfItemImpostoImportacaoConfig()
        {
            ToTable("nfitemimpostoimportacao", "public");
            
            HasKey(n => n.nfi_id);

            // Precision (15, 2) stores up to 9999999999999.99 with two decimal places.
            Property(n => n.nii_valoriof)
                .HasPrecision(15, 2);

            Property(n => n.nii_valordespesasaduaneiras)
                .HasPrecision(15, 2);

            Property(n => n.nii_valorbcimportacao)
                .HasPrecision(15, 2);

            Property(n => n.nii_valorimpostoimportacao)
                .HasPrecision(15, 2);
            
            // nfi_id is set by the application to the item's id and is not generated.
            Property(n => n.nfi_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
