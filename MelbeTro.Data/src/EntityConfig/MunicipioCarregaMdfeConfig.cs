/*
 * Maps the municipalities where an MDF-e is loaded to public.municipiocarregamdfe. Each row pairs
 * a manifest, mdf_id, with a city, cid_id, under its own database-generated key.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class MunicipioCarregaMdfeConfig : EntityTypeConfiguration<MunicipioCarregaMdfe>
    {
        public MunicipioCarregaMdfeConfig()
        {
            ToTable("municipiocarregamdfe", "public");
            HasKey(e => e.mca_id);
            // Both ids are required, so a row cannot exist without a manifest and a city.
            Property(e => e.mdf_id).IsRequired();
            Property(e => e.cid_id).IsRequired();
            Property(e => e.mca_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
