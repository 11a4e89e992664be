/*
 * Maps RecebimentoCartao to recebimentocartao, with every configured field except rcc_estornado
 * required, and links it many-to-many with Parcelas through the recebimentocartao_parcela join
 * table, keyed by rcc_id and prc_id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class RecebimentoCartaoConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<RecebimentoCartao>
    {
        public RecebimentoCartaoConfig()
        {
            this.ToTable("recebimentocartao", "public");

            this.HasKey(r => r.rcc_id);

            this.Property(r => r.loc_id).IsRequired();
            this.Property(r => r.bce_id).IsRequired();
            this.Property(r => r.rcc_conciliado).IsRequired();
            this.Property(r => r.rcc_parcelarecebimento).IsRequired();
            this.Property(r => r.rcc_previsaorecebimento).IsRequired();
            this.Property(r => r.rcc_valor).IsRequired();
            this.Property(r => r.rcc_estornado).IsOptional();


            this.Property(r => r.rcc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            this.HasMany(p => p.Parcelas).WithMany(r => r.RecebimentosCartao)
                .Map(rp =>
                {
                    // This join table is recebimentocartao_parcela, which is separate from the
                    // recebimentocartaoparcela table that RecebimentoCartaoParcelaConfig maps as
                    // an entity with its own rcp_id key.
                    rp.MapLeftKey("rcc_id");
                    rp.MapRightKey("prc_id");
                    rp.ToTable("recebimentocartao_parcela", "public");
                });
        }
    }
}
