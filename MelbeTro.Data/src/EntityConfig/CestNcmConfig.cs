/*
 * Maps CestNcm to the cestncm table in the public schema, linking an NCM code to a Cest key.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CestNcmConfig : EntityTypeConfiguration<CestNcm>
    {
        public CestNcmConfig()
        {
            ToTable("cestncm", "public");

            HasKey(c => c.cen_id);

            // The CodigoNcm member of cen_ncm is stored in a column named cen_ncm that is NOT NULL
            // and holds up to nine characters.
            Property(c => c.cen_ncm.CodigoNcm).IsRequired().HasColumnName("cen_ncm")
                .HasMaxLength(9);

            // cet_id is sized to seven characters, the same as the Cest key.
            Property(c => c.cet_id).HasMaxLength(7).IsRequired();

            Property(c => c.cen_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
