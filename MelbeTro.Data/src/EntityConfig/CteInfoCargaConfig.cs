/*
 * Maps CteInfoCarga to cteinfocarga with an identity key cic_id and a required cte_id. It also
 * holds a measure type of up to 20 characters and a quantity kept to four decimals.
 */
#region

using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class CteInfoCargaConfig : EntityTypeConfiguration<CteInfoCarga>
    {
        public CteInfoCargaConfig()
        {
            ToTable("cteinfocarga", "public");
            HasKey(n => n.cic_id);
            Property(n => n.cte_id).IsRequired();
            Property(n => n.cic_tipomedida).HasMaxLength(20);
            // Scale 4 out of precision 16 leaves 12 integer digits, so the largest value is
            // 999999999999.9999.
            Property(n => n.cic_qntcarga).HasPrecision(16, 4);
            Property(n => n.cic_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
