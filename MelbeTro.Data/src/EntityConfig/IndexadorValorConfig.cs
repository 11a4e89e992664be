/*
 * Maps IndexadorValor to public.indexadorvalor with a database-generated ifv_id key.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class IndexadorValorConfig : EntityTypeConfiguration<IndexadorValor>
    {
        public IndexadorValorConfig()
        {
            ToTable("indexadorvalor", "public");
            HasKey(ip => ip.ifv_id);

            // Precision 15 with scale 4 keeps four decimal places and eleven integer digits, so
            // the largest storable value is 99999999999.9999.
            Property(ip => ip.ifv_valorindexador).HasPrecision(15, 4);

            Property(h => h.ifv_id)
                   .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }
    }
}
