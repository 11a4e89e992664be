/*
 * Maps Bairro onto public.bairro, with a required name of up to 100 characters and a required
 * active flag.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class BairroConfig : EntityTypeConfiguration<Bairro>
    {
        public BairroConfig()
        {
            ToTable("bairro", "public");
            HasKey(b => b.bai_id);

            Property(b => b.bai_nome).IsRequired().HasMaxLength(100);
            Property(b => b.bai_ativo).IsRequired();

            // The database assigns bai_id on insert, and EF copies it back into the entity.
            Property(b => b.bai_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
