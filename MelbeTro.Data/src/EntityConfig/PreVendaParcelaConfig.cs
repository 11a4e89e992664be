/*
 * Maps PreVendaParcela onto public.prevendaparcela. Each installment has a required number and
 * value, and belongs to one PreVendaFormaPgto through prf_id.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class PreVendaParcelaConfig : EntityTypeConfiguration<PreVendaParcela>
    {
        public PreVendaParcelaConfig()
        {
            this.ToTable("prevendaparcela", "public");

            this.HasKey(p => p.prc_id);

            this.Property(p => p.prf_id).IsRequired();

            this.Property(p => p.prc_numeroparcela).IsRequired();

            // Precision 14 with scale 2 allows up to 12 integer digits.
            this.Property(p => p.prc_valor).IsRequired().HasPrecision(14, 2);

            // This is a required relationship. Each parcela points through prf_id to a
            // PreVendaFormaPgto that lists it in its PreVendaParcela collection, and deleting that
            // PreVendaFormaPgto also deletes its parcelas.
            this.HasRequired(d => d.PreVendaFormaPgto)
              .WithMany(p => p.PreVendaParcela)
              .HasForeignKey(d => d.prf_id)
            .WillCascadeOnDelete(true);

            // The database assigns prc_id on insert.
            this.Property(p => p.prc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
