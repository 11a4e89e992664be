/*
 * Maps the freight-component entity to table componentesfrete in the public schema. It has a
 * database-generated key, a description capped at 15 characters and a percentage kept to two
 * decimals.
 */
#region

using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class ComponentesFreteConfig : EntityTypeConfiguration<ComponentesFrete>
    {
        public ComponentesFreteConfig()
        {
            ToTable("componentesfrete", "public");
            HasKey(n => n.cmf_id);
            Property(n => n.cmf_descricao).HasMaxLength(15);
            // Precision 16 with scale 2 leaves 14 digits before the point, so the largest value
            // this column holds is 99999999999999.99.
            Property(n => n.cmf_percentual).HasPrecision(16, 2);
            Property(n => n.cmf_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
