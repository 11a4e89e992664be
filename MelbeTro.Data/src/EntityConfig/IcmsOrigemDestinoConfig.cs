/*
 * Maps the IcmsOrigemDestino entity to table icmsorigemdestino in schema public through Entity
 * Framework's fluent API. The key iod_id is generated by the database as an identity. The origin
 * and destination state columns are required and hold at most two characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class IcmsOrigemDestinoConfig : EntityTypeConfiguration<IcmsOrigemDestino>
    {
        public IcmsOrigemDestinoConfig()
        {
            ToTable("icmsorigemdestino", "public");
            HasKey(i => i.iod_id);

            Property(i => i.cst_id).HasMaxLength(5);
            Property(i => i.cso_id).HasMaxLength(10);
            Property(i => i.iod_ufdestino).IsRequired().HasMaxLength(2);
            Property(i => i.iod_uforigem).IsRequired().HasMaxLength(2);
            Property(i => i.iod_percicms).IsRequired();
            // Precision 7 with scale 4 leaves three digits before the point, so values up to
            // 999.9999 fit, for example 33.3333.
            Property(i => i.iod_percicmsreducaobc).HasPrecision(7,4).IsRequired();
            Property(i => i.iod_percdiferimentoicms).HasPrecision(7, 4).IsRequired();

            Property(i => i.iod_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
