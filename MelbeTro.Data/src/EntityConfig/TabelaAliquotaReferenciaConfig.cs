/*
 * Maps TabelaAliquotasReferencia to tabelaaliquotareferencia, keyed by tar_id. A row needs its
 * start-of-validity date, and its three rate columns hold values with two decimals.
 */
#region

using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class TabelaAliquotaReferenciaConfig : EntityTypeConfiguration<TabelaAliquotasReferencia>
    {
        public TabelaAliquotaReferenciaConfig()
        {
            ToTable("tabelaaliquotareferencia", "public");
            HasKey(f => f.tar_id);
            Property(f => f.tar_datainicialvigencia).IsRequired();
            // Precision 5 with scale 2 allows at most 999.99, so a rate like 8.85 fits; the same
            // limit applies to the two rates below.
            Property(f => f.tar_aliquotacbs).HasPrecision(5, 2);
            Property(f => f.tar_aliquotaibsestadual).HasPrecision(5, 2);
            Property(f => f.tar_aliquotaibsmunicipal).HasPrecision(5, 2);
        }
    }
}
