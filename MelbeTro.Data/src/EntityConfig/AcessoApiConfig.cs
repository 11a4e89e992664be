/*
 * Maps the AcessoApi entity to the acessoapi table in the public schema, with api_id as its key.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class AcessoApiConfig : EntityTypeConfiguration<AcessoApi>
    {
        public AcessoApiConfig()
        {
            ToTable("acessoapi", "public");

            HasKey(aa => aa.api_id);
            // Caps the column at 200 characters and makes it NOT NULL.
            Property(aa => aa.api_controller).HasMaxLength(200).IsRequired();
        }
    }
}
