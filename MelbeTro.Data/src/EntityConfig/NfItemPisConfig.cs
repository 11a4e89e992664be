/*
 * Maps NfItemPis to table nfitempis in schema public as an optional one-to-one dependent of
 * NotaFiscalItem. Here nfi_id is both the primary key and the foreign key, so the caller assigns
 * it and each item has at most one row in this table. Cascade delete is off, so deleting an item
 * does not remove its row here.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemPisConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<NfItemPis>
    {
        public NfItemPisConfig()
        {
            this.ToTable("nfitempis", "public");

            // Primary Key
            this.HasKey(n => n.nfi_id);

            // Properties
            this.Property(n => n.nps_cstpis).HasMaxLength(2);
            this.Property(n => n.nps_valorbcpis).HasPrecision(15, 2);
            // Precision 7 with scale 4 leaves three integer digits, so the largest value this
            // column holds is 999.9999.
            this.Property(n => n.nps_percpis).HasPrecision(7, 4);
            this.Property(n => n.nps_valorpis).HasPrecision(15, 2);
            this.Property(n => n.nps_qtdevendida).HasPrecision(16, 4);
            this.Property(n => n.nps_valoraliquotapis).HasPrecision(15, 2);

            // Relationships
            this.HasRequired(n => n.NotaFiscalItem).WithOptional().WillCascadeOnDelete(false);

            this.Property(n => n.nfi_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
