/*
 * Maps invoice line items to public.notafiscalitem, with a generated key and a required ntf_id and
 * item number. NCM and CFOP value objects are flattened into the nfi_ncm and nfi_cfop columns.
 * Decimal quantities and prices get fixed precision, and the text codes get length limits.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NotaFiscalItemConfig : EntityTypeConfiguration<NotaFiscalItem>
    {
        public NotaFiscalItemConfig()
        {
            ToTable("notafiscalitem", "public");
            HasKey(n => n.nfi_id);

            Property(n => n.ntf_id).IsRequired();

            Property(n => n.cet_id).HasMaxLength(7);
            Property(n => n.nfi_numeroitem).IsRequired();
            Property(n => n.nfi_ean).HasMaxLength(20);

            // The NCM value object is stored in one required column of at most 9 characters
            // instead of the conventional nfi_ncm_CodigoNcm.
            Property(n => n.nfi_ncm.CodigoNcm)
                .HasColumnName("nfi_ncm")
                .HasMaxLength(9)
                .IsRequired();

            Property(n => n.nfi_extipi).HasMaxLength(3);

            Property(n => n.nfi_cfop.CodigoCfop)
                .HasColumnName("nfi_cfop")
                .HasMaxLength(4);

            Property(n => n.nfi_unidademedida).HasMaxLength(6);

            // With precision 16 and scale 3 there are 13 integer digits, so the largest quantity
            // is 9999999999999.999. The packaging quantity uses the same shape.
            Property(n => n.nfi_qtde).IsRequired().HasPrecision(16, 3);
            // With precision 16 and scale 6 there are 10 integer digits, up to 9999999999.999999.
            // nfi_vlrunitembalagem uses the same shape.
            Property(n => n.nfi_valorunitario).HasPrecision(16, 6);

            Property(n => n.nfi_compoevalornota).IsRequired();

            Property(n => n.nfi_numeropedidocompra).HasMaxLength(15);
            Property(n => n.nfi_fci).HasMaxLength(36);
            Property(n => n.nfi_informacaoadicional).HasMaxLength(1000);
            Property(n => n.nfi_vlrunitembalagem).HasPrecision(16, 6);
            Property(n => n.nfi_qtdeembalagem).HasPrecision(16, 3);
            Property(n => n.nfi_undmedembalagem).HasMaxLength(10);
            Property(n => n.nfi_cclassnfcom).HasMaxLength(7);

            Property(n => n.nfi_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
