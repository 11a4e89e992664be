/*
 * Maps GrauParentesco onto public.grauparentesco with grp_id as a key generated by the database on
 * insert; every other column follows conventions.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class GrauParentescoConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<GrauParentesco>
    {

        public GrauParentescoConfig()
        {
            this.ToTable("grauparentesco", "public");

            this.HasKey(o => o.grp_id);

            this.Property(o => o.grp_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }

    }
}
