/*
 * Maps TributacaoFunttel to tributacaofunttel, keyed by trt_id. It requires the company, a
 * description of up to 100 characters and the active column, and stores the percentage at four
 * decimals.
 */
#region

using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class TributacaoFunttelConfig : EntityTypeConfiguration<TributacaoFunttel>
    {
        public TributacaoFunttelConfig()
        {
            ToTable("tributacaofunttel", "public");

            HasKey(c => c.trt_id);
            Property(c => c.emp_id).IsRequired();
            Property(c => c.trt_descricao).IsRequired().HasMaxLength(100);
            // Precision 7 with scale 4 allows up to 999.9999, e.g. 0.5000.
            Property(t => t.trt_percfunttel).HasPrecision(7, 4);
            Property(t => t.trt_ativo).IsRequired();
        }
    }
}
