/*
 * Maps NfTransporteVolume to table nftransportevolume in schema public with identity key nvl_id.
 * nft_id is NOT NULL, so every row needs one, and several rows may share the same value.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class NfTransporteVolumeConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<NfTransporteVolume>
    {
        public NfTransporteVolumeConfig()
        {
            this.ToTable("nftransportevolume", "public");

            // Primary Key
            this.HasKey(n => n.nvl_id);

            // Properties
            this.Property(n => n.nft_id).IsRequired();
            this.Property(n => n.nvl_especievolume).HasMaxLength(60);
            this.Property(n => n.nvl_marcavolume).HasMaxLength(60);
            this.Property(n => n.nvl_numeracaovolume).HasMaxLength(60);
            // Precision 12 with scale 3 stores up to nine integer digits and three decimals, for
            // example 123456789.123.
            this.Property(n => n.nvl_pesoliquido).HasPrecision(12, 3);
            this.Property(n => n.nvl_pesobruto).HasPrecision(12, 3);

            this.Property(n => n.nvl_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
