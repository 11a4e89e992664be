/*
 * Maps NfTransporte to table nftransporte in schema public with identity key nft_id and a required
 * ntf_id column, and links it many-to-many with the entities in ReboquesVeiculos through a join
 * table.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class NfTransporteConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<NfTransporte>
    {
        public NfTransporteConfig()
        {
            this.ToTable("nftransporte", "public");

            // Primary Key
            this.HasKey(n => n.nft_id);

            // Properties
            this.Property(n => n.ntf_id).IsRequired();
            this.Property(n => n.nft_endereco).HasMaxLength(60);
            this.Property(n => n.nft_municipio).HasMaxLength(60);
            this.Property(n => n.nft_uf).HasMaxLength(2);

            // Relationships
            this.Property(n => n.nft_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // EF manages nftransporte_reboque itself. Each (nft_id, rbv_id) pair is one row and
            // forms that table's key, and rows are added or removed when the two navigation
            // collections change.
            this.HasMany(r => r.ReboquesVeiculos)
                .WithMany(n => n.NfTransportes)
                .Map(rn =>
                {
                    rn.MapLeftKey("nft_id");
                    rn.MapRightKey("rbv_id");
                    rn.ToTable("nftransporte_reboque", "public");
                });
        }
    }
}
