/*
 * Maps NfItemRetencao to table nfitemretencao in schema public with a database-generated identity
 * key nfr_id, so several rows can share one nfi_id. The columns nfi_id, tar_id and
 * nfr_tiporetencao are NOT NULL.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemRetencaoConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<NfItemRetencao>
    {
        public NfItemRetencaoConfig()
        {
            this.ToTable("nfitemretencao", "public");

            // Primary Key
            this.HasKey(n => n.nfr_id);

            // Properties
            this.Property(n => n.nfi_id).IsRequired();
            this.Property(n => n.tar_id).IsRequired();
            this.Property(n => n.nfr_tiporetencao).IsRequired();
            // Scale 4 is used on the base and the value as well as the percentage, so amounts keep
            // four decimals, up to 99999999999.9999.
            this.Property(n => n.nfr_basecalculo).HasPrecision(15, 4);
            this.Property(n => n.nfr_percentual).HasPrecision(7, 4);
            this.Property(n => n.nfr_valor).HasPrecision(15, 4);

            this.Property(n => n.nfr_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
