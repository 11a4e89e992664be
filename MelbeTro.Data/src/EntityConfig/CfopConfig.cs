/*
 * Maps Cfop to the cfop table in the public schema, requiring the code and the description.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CfopConfig : EntityTypeConfiguration<Cfop>
    {
        public CfopConfig()
        {
            ToTable("cfop", "public");

            HasKey(c => c.cfo_id);

            // cfo_cfop is required and holds up to five characters, while cfo_subcfop, on the next
            // line, is optional with the same limit.
            Property(c => c.cfo_cfop).IsRequired().HasMaxLength(5);
            Property(c => c.cfo_subcfop).HasMaxLength(5);
            Property(c => c.cfo_descricao).IsRequired().HasMaxLength(200);

            Property(c => c.cfo_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
