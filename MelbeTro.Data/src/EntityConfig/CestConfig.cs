/*
 * Maps Cest to the cest table in the public schema, with a string key and a required description.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CestConfig : EntityTypeConfiguration<Cest>
    {
        public CestConfig()
        {
            ToTable("cest", "public");

            HasKey(c => c.cet_id);

            // The key is a text value of at most seven characters that comes from the entity
            // itself.
            Property(c => c.cet_id).HasMaxLength(7);
            Property(c => c.cet_descricao).IsRequired().HasMaxLength(500);
        }
    }
}
