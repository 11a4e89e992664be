/*
 * Maps Boleto onto public.boleto, one wide row per boleto: bank and account data, the payer's
 * (sacado) name and address, amounts and dates, barcode text and PIX fields. Most string columns
 * get a length cap, and IsRequired marks the ones that must be NOT NULL. The remaining strings
 * stay nullable. A complex-type member is flattened into a single named column, and bol_id is
 * generated by the database.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class BoletoConfig : EntityTypeConfiguration<Boleto>
    {
        public BoletoConfig()
        {
            ToTable("boleto", "public");
            HasKey(b => b.bol_id);

            // ban_id uses the same five-character width as the key in BancoConfig.
            Property(b => b.ban_id).HasMaxLength(5).IsRequired();
            Property(b => b.bol_moeda).HasMaxLength(5).IsRequired();
            Property(b => b.bol_localpagamento).HasMaxLength(100);
            // A length of 1 limits bol_tiporegistro to a single character.
            Property(b => b.bol_tiporegistro).HasMaxLength(1).IsRequired();
            Property(b => b.bol_tipocarteira).HasMaxLength(3).IsRequired();
            Property(b => b.bol_nossonumero).HasMaxLength(20).IsRequired();
            Property(b => b.bol_dvnossonumero).HasMaxLength(2);
            Property(b => b.bol_dvprimeirocampo).HasMaxLength(20);
            Property(b => b.bol_dvsegundocampo).HasMaxLength(20);
            Property(b => b.bol_dvterceirocampo).HasMaxLength(20);
            Property(b => b.bol_agencia).HasMaxLength(10).IsRequired();
            Property(b => b.bol_dvagencia).HasMaxLength(5);
            Property(b => b.bol_unidadeatendimento).HasMaxLength(5);
            Property(b => b.bol_cedente).HasMaxLength(200).IsRequired();
            Property(b => b.bol_digitoverificador).HasMaxLength(2);
            // bol_fatorvencimento is stored as text of up to 15 characters, not as a number.
            Property(b => b.bol_fatorvencimento).HasMaxLength(15).IsRequired();
            // Precision 15 with scale 2 leaves 13 digits before the point, for example 1234.5 is
            // stored as 1234.50.
            Property(b => b.bol_valor).HasPrecision(15, 2).IsRequired();
            Property(b => b.bol_valordeducoes).HasPrecision(15, 2);
            Property(b => b.bol_dataemissao).IsRequired();
            Property(b => b.bol_especie).HasMaxLength(5);
            Property(b => b.bol_tipodocumento).HasMaxLength(5);
            Property(b => b.bol_datavencimento).IsRequired();
            Property(b => b.bol_nomesacado).HasMaxLength(100).IsRequired();
            Property(b => b.bol_enderecosacado).HasMaxLength(100);
            Property(b => b.bol_cidadesacado).HasMaxLength(100);
            Property(b => b.bol_ufsacado).HasMaxLength(2);
            Property(b => b.bol_cpfcnpjsacado).HasMaxLength(14);
            Property(b => b.bol_tipopessoasacado).HasMaxLength(1);
            // CodigoCep sits inside the bol_cepsacado complex type; naming the column
            // bol_cepsacado replaces EF's default bol_cepsacado_CodigoCep, and the column holds at
            // most 8 characters.
            Property(b => b.bol_cepsacado.CodigoCep).HasColumnName("bol_cepsacado").HasMaxLength(8);
            Property(b => b.bol_qrcode).HasMaxLength(200);
            Property(b => b.bol_idqrcode).HasMaxLength(40);
            Property(b => b.bol_chavepix).HasMaxLength(512);
            Property(b => b.bol_bairrosacado).HasMaxLength(50);
            Property(b => b.bol_numeroenderecosacado).HasMaxLength(20);
            Property(b => b.bol_linhadigitavel).HasMaxLength(48);
            Property(b => b.bol_codbarras).HasMaxLength(46);
            Property(b => b.bol_fonesacado).HasMaxLength(14);
            Property(b => b.codigo_integracao).HasMaxLength(100);

            // Identity means inserts never send bol_id, and EF fills it in from the database after
            // saving.
            Property(b => b.bol_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
