/*
 * Maps AplicativosNew to the aplicativosnew table in the public schema, with a database-generated
 * apl_id key.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class AplicativosNewConfig : EntityTypeConfiguration<AplicativosNew>
    {
        public AplicativosNewConfig()
        {
            ToTable("aplicativosnew", "public");

            HasKey(a => a.apl_id);
            // IsOptional lets these two columns hold NULL, so a row can be saved without either
            // number.
            Property(a => a.apl_nrocondicional).IsOptional();
            Property(a => a.apl_nroprevenda).IsOptional();
            // The database assigns apl_id on insert, and EF reads the new value back.
            Property(a => a.apl_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
