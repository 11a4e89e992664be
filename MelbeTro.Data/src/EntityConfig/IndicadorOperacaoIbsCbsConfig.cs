/*
 * Maps IndicadorOperacaoIbsCbs to public.indicadoroperacaoibscbs, keyed on a database-generated
 * cip_id, with cip_codigo capped at six characters.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class IndicadorOperacaoIbsCbsConfig : EntityTypeConfiguration<IndicadorOperacaoIbsCbs>
    {
        public IndicadorOperacaoIbsCbsConfig()
        {
            ToTable("indicadoroperacaoibscbs", "public");
            HasKey(i => i.cip_id);
            Property(i => i.cip_codigo)
                .HasMaxLength(6);

            // These two calls set no facet, so cip_tipooperacao and cip_caracteristica keep the
            // column type and nullability that Entity Framework's conventions give them.
            Property(i => i.cip_tipooperacao);
            Property(i => i.cip_caracteristica);

                
            Property(i => i.cip_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
