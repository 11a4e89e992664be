/*
 * Maps ControleVefItem onto public.controlevefitem with required nfi_id, pro_id, quantity and
 * movement type, and a database-generated key.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ControleVefItemConfig : EntityTypeConfiguration<ControleVefItem>
    {
        public ControleVefItemConfig()
        {
            this.ToTable("controlevefitem", "public");

            this.HasKey(n => n.cti_id);

            this.Property(n => n.nfi_id).IsRequired();
            this.Property(n => n.pro_id).IsRequired();
            // Scale 4 here, against scale 3 for cni_quantidade, so a value such as 1.2345 is kept
            // whole. Precision 15 leaves 11 integer digits.
            this.Property(n => n.cti_quantidade).HasPrecision(15, 4).IsRequired();
            this.Property(n => n.cti_tipomovimento).IsRequired();


            this.Property(c => c.cti_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
