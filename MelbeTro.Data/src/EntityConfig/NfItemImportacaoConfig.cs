/*
 * Maps NfItemImportacao to public.nfitemimportacao with a database-generated key ndi_id and a
 * required nfi_id. Because nfi_id is not the key, several rows can refer to one item. Most
 * descriptive columns are required, and the third-party columns are optional.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemImportacaoConfig : EntityTypeConfiguration<NfItemImportacao>
    {
        public NfItemImportacaoConfig()
        {
            ToTable("nfitemimportacao", "public");
            
            HasKey(n => n.ndi_id);

            Property(n => n.nfi_id)
                .IsRequired();

            Property(n => n.ndi_sequencia)
                .IsRequired();

            Property(n => n.ndi_numerodocimportacao)
                .IsRequired()
                .HasMaxLength(12);

            Property(n => n.ndi_localdesembaraco)
                .IsRequired()
                .HasMaxLength(60);

            Property(n => n.ndi_ufdesembaraco)
                .IsRequired()
                .HasMaxLength(2);
                
            Property(n => n.ndi_datadesembaraco)
                .IsRequired();

            // Numero belongs to a complex-type property. By default EF would name the column
            // ndi_cnpjterceiro_Numero, so HasColumnName keeps the plain name. Values are limited
            // to 14 characters.
            Property(n => n.ndi_cnpjterceiro.Numero)
                .HasMaxLength(14)
                .HasColumnName("ndi_cnpjterceiro");

            Property(n => n.ndi_ufterceiro)
                .HasMaxLength(2);

            Property(n => n.ndi_codigoexportador)
                .HasMaxLength(60);

            // The database assigns ndi_id on insert.
            Property(n => n.ndi_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
