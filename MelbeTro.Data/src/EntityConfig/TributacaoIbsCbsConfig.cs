/*
 * Maps TributacaoIbsCbs to table tributacaoibscbs in the public schema, keyed by trb_id, with a
 * required emp_id and a required description of up to 100 characters.
 */
#region

using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class TributacaoIbsCbsConfig : EntityTypeConfiguration<TributacaoIbsCbs>
    {
        public TributacaoIbsCbsConfig()
        {
            ToTable("tributacaoibscbs", "public");

            HasKey(c => c.trb_id);
            Property(c => c.emp_id).IsRequired();
            Property(c => c.trb_descricao).IsRequired().HasMaxLength(100);
        }
    }
}
