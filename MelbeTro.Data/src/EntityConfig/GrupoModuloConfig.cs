/*
 * Maps GrupoModulo to the grupomodulo table in the public schema, with a required name and a
 * generated key. It also defines its many-to-many link to GrupoMenu through a join table.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class GrupoModuloConfig : EntityTypeConfiguration<GrupoModulo>
    {
        public GrupoModuloConfig()
        {
            ToTable("grupomodulo", "public");

            HasKey(p => p.gmo_id);
            Property(p => p.gmo_nome).IsRequired();
            Property(p => p.gmo_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // Neither side holds a foreign key. EF keeps the join table in step, adding or
            // deleting rows when either navigation collection changes and SaveChanges runs.
            HasMany(u => u.GrupoMenus)
                .WithMany(l => l.GrupoModulos)
                .Map(ul =>
                {
                    // The left key column holds this entity's gmo_id, and the right key column
                    // holds the related GrupoMenu key.
                    ul.MapLeftKey("gmo_id");
                    ul.MapRightKey("grm_id");
                    ul.ToTable("grupomodulo_grupomenu", "public");
                });
        }
    }
}
