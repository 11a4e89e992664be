/*
 * Maps TributacaoFust to tributacaofust, keyed by trf_id, with required emp_id and trf_ativo, a
 * description capped at 200 characters and a four-decimal percentage.
 */
#region

using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class TributacaoFustConfig : EntityTypeConfiguration<TributacaoFust>
    {
        public TributacaoFustConfig()
        {
            ToTable("tributacaofust", "public");

            HasKey(t => t.trf_id);
            Property(c => c.emp_id).IsRequired();
            Property(t => t.trf_descricao).HasMaxLength(200);
            // Precision 7 and scale 4 give a maximum of 999.9999.
            Property(t => t.trf_percfust).HasPrecision(7, 4);
            Property(t => t.trf_ativo).IsRequired();
        }
    }
}
