/*
 * Maps CteComponentesFrete to table ctecomponentesfrete under a database-generated ccf_id key.
 * Each row needs a cmf_id and stores ccf_valor as a decimal with two places.
 */
#region

using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class CteComponentesFreteConfig : EntityTypeConfiguration<CteComponentesFrete>
    {
        public CteComponentesFreteConfig()
        {
            ToTable("ctecomponentesfrete", "public");
            HasKey(n => n.ccf_id);
            Property(n => n.cmf_id).IsRequired();
            // Precision 16 and scale 2 allow up to 14 integer digits, e.g. 1250.40.
            Property(n => n.ccf_valor).HasPrecision(16, 2);
            Property(n => n.ccf_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
