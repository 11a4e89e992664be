/*
 * Maps RecebimentoCartaoParcela to recebimentocartaoparcela, with required rcc_id and prc_id and
 * an optional Recibo reached through rec_id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class RecebimentoCartaoParcelaConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<RecebimentoCartaoParcela>
    {
        public RecebimentoCartaoParcelaConfig()
        {
            this.ToTable("recebimentocartaoparcela", "public");

            this.HasKey(r => r.rcp_id);

            this.Property(r => r.rcc_id).IsRequired();
            this.Property(r => r.prc_id).IsRequired();


            this.Property(r => r.rcp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // Cascade is off, so deleting a Recibo never deletes these rows; WithMany() with no
            // argument leaves Recibo with no collection pointing back to them.
            this.HasOptional(r => r.Recibo).WithMany()
                         .HasForeignKey(f => f.rec_id).WillCascadeOnDelete(false);
        }
    }
}
