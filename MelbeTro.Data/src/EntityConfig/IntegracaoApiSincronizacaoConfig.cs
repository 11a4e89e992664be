/*
 * Maps IntegracaoApiSincronizacao to public.integracaoapisincronizacao, with a database-generated
 * ias_id key, required int_id and ias_tipoentidade, and length limits on ias_ultimoidprocessado
 * and ias_erro.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class IntegracaoApiSincronizacaoConfig : EntityTypeConfiguration<IntegracaoApiSincronizacao>
    {
        public IntegracaoApiSincronizacaoConfig()
        {
            ToTable("integracaoapisincronizacao", "public");
            HasKey(a => a.ias_id);

            Property(i => i.int_id).IsRequired();
            Property(i => i.ias_tipoentidade).IsRequired();

            Property(i => i.ias_ultimoidprocessado).HasMaxLength(100);
            Property(i => i.ias_erro).HasMaxLength(2000);

            // The unique index allows one row per pair of int_id and ias_tipoentidade; saving
            // another row for the same pair fails.
            HasIndex(i => new { i.int_id, i.ias_tipoentidade }).IsUnique();

            Property(a => a.ias_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
