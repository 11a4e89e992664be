using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CepConfig : EntityTypeConfiguration<Cep>
    {
        public CepConfig()
        {
            ToTable("cep", "public");

            HasKey(c => c.cep_id);

            // Without HasColumnName, Entity Framework would name the column after both the complex
            // property and its member; here it is simply cep_cep, NOT NULL, with at most eight
            // characters.
            Property(c => c.cep_cep.CodigoCep)
                .HasColumnName("cep_cep")
                .IsRequired()
                .HasMaxLength(8);

            // Maps Cep to the cep table in the public schema, storing the CodigoCep value of
            // cep_cep in a single indexed column and using an identity key.
            Property(c => c.cep_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Adds a non-unique index named idx_cep_cep on that same column, so repeated codes are
            // still accepted.
            Property(c => c.cep_cep.CodigoCep).HasColumnAnnotation("Index",
            new IndexAnnotation(new IndexAttribute("idx_cep_cep")));
        }
    }
}
