/*
 * Maps LocalPlano to table localplano in schema public, keyed by the identity column lcp_id. The
 * lcp_ativo, lcp_datainclusao and lcp_validadeplano columns are all required.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class LocalPlanoConfig : EntityTypeConfiguration<LocalPlano>
    {
        public LocalPlanoConfig()
        {
            ToTable("localplano", "public");
            HasKey(lp => lp.lcp_id);

            Property(lp => lp.lcp_ativo).IsRequired();
            Property(lp => lp.lcp_datainclusao).IsRequired();
            Property(lp => lp.lcp_validadeplano).IsRequired();
            Property(lp => lp.lcp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
