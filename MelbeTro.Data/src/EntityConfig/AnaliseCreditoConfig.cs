/*
 * Maps AnaliseCredito to the analisecredito table in the public schema, with a database-generated
 * anc_id key.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class AnaliseCreditoConfig : EntityTypeConfiguration<AnaliseCredito>
    {
        public AnaliseCreditoConfig()
        {
            ToTable("analisecredito", "public");

            HasKey(a => a.anc_id);
            // These three properties get no facets here, so their column names and nullability
            // follow EF conventions and their CLR types.
            Property(a => a.cli_id);
            Property(a => a.anc_datainclusao);
            Property(a => a.anc_valorlimitecredito);

            // The database assigns anc_id on insert, and EF copies it into the entity after
            // saving.
            Property(a => a.anc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
