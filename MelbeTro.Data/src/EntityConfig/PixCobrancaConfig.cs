/*
 * Maps PixCobranca to public.pixcobranca with a database-generated pxc_id key, length limits on
 * its text columns and a two-decimal pxc_valor.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class PixCobrancaConfig : EntityTypeConfiguration<PixCobranca>
    {
        public PixCobrancaConfig()
        {
            ToTable("pixcobranca", "public");

            HasKey(c => c.pxc_id);

            // pxc_txid and pxc_pixendtoendid share the 35-character limit that PixDevolucao uses
            // for pxd_pixendtoendid and pxd_txiddevolucao.
            Property(c => c.pxc_txid)
                .HasMaxLength(35);

            Property(c => c.pxc_nomedevedor)
                .HasMaxLength(50);

            Property(c => c.pxc_cnpjcpfdevedor)
                .HasMaxLength(14);

            Property(c => c.pxc_cnpjcpfpagador)
                .HasMaxLength(14);

            Property(c => c.pxc_nomepagador)
                .HasMaxLength(50);

            Property(c => c.pxc_solicitacaopagador)
                .HasMaxLength(150);

            Property(c => c.pxc_pixinfopagador)
                .HasMaxLength(150);

            Property(c => c.pxc_pixendtoendid)
                .HasMaxLength(35);

            // Precision 15 with scale 2 leaves thirteen integer digits, so the largest storable
            // value is 9999999999999.99.
            Property(c => c.pxc_valor)
                .HasPrecision(15, 2);

            Property(c => c.pxc_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
