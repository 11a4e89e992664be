/*
 * Maps the Reparcelamento entity to public.reparcelamento with an identity key and required
 * prc_id, inclusion date and original value. It relates reparcelamentos and parcelas many-to-many
 * through public.parcela_reparcelamento.
 */
namespace MelbeTro.Data.EntityConfig
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;
    using MelbeTro.Domain.Entities;

    public class ReparcelamentoConfig : EntityTypeConfiguration<Reparcelamento>
    {
        public ReparcelamentoConfig()
        {
            ToTable("reparcelamento", "public");
            
            HasKey(r => r.rep_id);

            Property(r => r.prc_id).IsRequired();
            Property(r => r.rep_datainclusao).IsRequired();
            Property(r => r.rep_valororiginal).IsRequired();
            Property(r => r.rep_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            
            HasMany(p => p.Parcelas)
            .WithMany(r => r.Reparcelamentos)
            .Map(pr =>
            {
                // Join rows hold rep_id for this side and prc_id for the parcela; that prc_id
                // lives in the join table and is separate from the prc_id property mapped above.
                pr.MapLeftKey("rep_id");
                pr.MapRightKey("prc_id");
                pr.ToTable("parcela_reparcelamento", "public");
            });
        }
    }
}
