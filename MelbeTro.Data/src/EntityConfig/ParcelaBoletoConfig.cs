/*
 * Maps ParcelaBoleto to the parcelaboleto table in the public schema with a database-generated
 * prb_id key, and no other column is configured here.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ParcelaBoletoConfig : EntityTypeConfiguration<ParcelaBoleto>
    {
        public ParcelaBoletoConfig()
        {
            ToTable("parcelaboleto", "public");
            HasKey(p => p.prb_id);
            Property(p => p.prb_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
