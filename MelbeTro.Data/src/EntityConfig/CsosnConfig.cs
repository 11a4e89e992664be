/*
 * Maps Csosn onto public.csosn, keyed by a text code of up to 10 characters, with a required
 * description and an optional complement of up to 500.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class CsosnConfig : EntityTypeConfiguration<Csosn>
    {
        public CsosnConfig()
        {
            ToTable("csosn", "public");

            HasKey(c => c.cso_id);

            // No identity option on this string key, so the caller must set cso_id before
            // inserting.
            Property(c => c.cso_id)
                .HasMaxLength(10);

            Property(c => c.cso_descricao)
                .IsRequired()
                .HasMaxLength(200);

            Property(c => c.cso_descricaocomplementar)
                .HasMaxLength(500);
        }
    }
}
