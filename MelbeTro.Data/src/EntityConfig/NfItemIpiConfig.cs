/*
 * Maps NfItemIpi to public.nfitemipi, keyed by the item's nfi_id. It caps the text columns and
 * sets a precision on each value column. No relationship to the item is configured here.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemIpiConfig : EntityTypeConfiguration<NfItemIpi>
    {
        public NfItemIpiConfig()
        {
            ToTable("nfitemipi", "public");
            
            HasKey(n => n.nfi_id);

            Property(n => n.npi_classeenquadramento)
                .HasMaxLength(5);

            // The column is renamed from the complex-type default, npi_cnpjprodutor_Numero, to
            // npi_cnpjprodutor.
            Property(n => n.npi_cnpjprodutor.Numero)
                .HasMaxLength(14)
                .HasColumnName("npi_cnpjprodutor");

            Property(n => n.npi_codigoselocontrole)
               .HasMaxLength(60);

            Property(n => n.npi_qtdeselos);
            
            Property(n => n.npi_cstipi)
                .HasMaxLength(2);

            Property(n => n.npi_valorbcipi)
                .HasPrecision(15, 2);

            // Precision (7, 4) caps the rate at 999.9999.
            Property(n => n.npi_percaliquotaipi)
                .HasPrecision(7, 4);

            // Precision (16, 4) keeps 12 integer digits for quantities, up to 999999999999.9999.
            Property(n => n.npi_qtdeunidadetributada)
                .HasPrecision(16, 4);

            // Unlike the other money columns here, this one keeps four decimal places, up to
            // 99999999999.9999.
            Property(n => n.npi_valorunidadetributada)
                .HasPrecision(15, 4);

            Property(n => n.npi_valoripi)
                .HasPrecision(15, 2);

            Property(n => n.npi_codigoenquadramento)
                .HasMaxLength(3);
            
            // The key is copied from the item, not generated.
            Property(n => n.nfi_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
