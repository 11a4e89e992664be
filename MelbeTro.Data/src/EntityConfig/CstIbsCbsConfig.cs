/*
 * Maps CstIbsCbs to table cstibscbs in the public schema, keyed by cst_id. It holds a code of at
 * most 3 characters and a required description of up to 100.
 */
#region

using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class CstIbsCbsConfig : EntityTypeConfiguration<CstIbsCbs>
    {
        public CstIbsCbsConfig()
        {
            ToTable("cstibscbs", "public");

            HasKey(c => c.cst_id);
            Property(c => c.cst_codigo).HasMaxLength(3);
            Property(c => c.cst_descricao).IsRequired().HasMaxLength(100);
        }
    }
}
