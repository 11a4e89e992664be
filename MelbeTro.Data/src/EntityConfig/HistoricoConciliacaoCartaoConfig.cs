/*
 * Maps HistoricoConciliacaoCartao onto public.historicoconciliacaocartao with a generated hcc_id
 * key and required usu_id and bce_id, and links it many-to-many with the entities in
 * RecebimentosCartoes.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class HistoricoConciliacaoCartaoConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<HistoricoConciliacaoCartao>
    {

        public HistoricoConciliacaoCartaoConfig()
        {
            this.ToTable("historicoconciliacaocartao", "public");

            this.HasKey(h => h.hcc_id);

            this.Property(h => h.usu_id)
                .IsRequired();

            this.Property(h => h.bce_id)
                .IsRequired();

            this.Property(h => h.hcc_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // The join table recebimentocartao_historico holds one row per linked pair, with
            // hcc_id as the left key for this entity and rcc_id as the right key for the other
            // side.
            this.HasMany(h => h.RecebimentosCartoes)
                .WithMany(r => r.HistoricoConciliacaoCartoes)
                .Map(t =>
                {
                    t.MapLeftKey("hcc_id");
                    t.MapRightKey("rcc_id");
                    t.ToTable("recebimentocartao_historico", "public");
                });
        }
    }
}
