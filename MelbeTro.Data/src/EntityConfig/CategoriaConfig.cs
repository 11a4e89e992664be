/*
 * Maps Categoria to the categoria table in the public schema, with a required description, an
 * optional integration code and an identity key.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CategoriaConfig : EntityTypeConfiguration<Categoria>
    {
        public CategoriaConfig()
        {
            ToTable("categoria", "public");

            HasKey(c => c.cat_id);

            // The description is required and holds up to 80 characters.
            Property(c => c.cat_descricao).IsRequired().HasMaxLength(80);
            // codigo_integracao is not marked required, so it may be null and holds up to 100
            // characters.
            Property(c => c.codigo_integracao).HasMaxLength(100);

            Property(c => c.cat_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
