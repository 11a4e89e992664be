/*
 * Maps ControleVef to the controlevef table in the public schema. It is keyed by ctr_id, and both
 * ntf_id and ctr_status must be set before a row is saved.
 */
#region

using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class ControleVefConfig : EntityTypeConfiguration<ControleVef>
    {
        public ControleVefConfig()
        {
            ToTable("controlevef", "public");
            HasKey(n => n.ctr_id);
            Property(n => n.ntf_id).IsRequired();
            Property(n => n.ctr_status).IsRequired();
            // Identity makes the database assign ctr_id on insert, and EF reads that value back
            // into the entity after saving.
            Property(c => c.ctr_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
