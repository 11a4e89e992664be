/*
 * Maps CampoAdicional onto public.campoadicional, requiring emp_id, a title, a name and a field
 * type, with an optional description.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class CampoAdicionalConfig : EntityTypeConfiguration<CampoAdicional>
    {
        public CampoAdicionalConfig()
        {
            ToTable("campoadicional", "public");
            HasKey(c => c.cac_id);

            Property(c => c.emp_id).IsRequired();
            Property(c => c.cac_titulo).IsRequired().HasMaxLength(100);
            Property(c => c.cac_nome).IsRequired().HasMaxLength(100);
            // cac_descricao has no IsRequired, so it may be null, but it is limited to 1000
            // characters.
            Property(c => c.cac_descricao).HasMaxLength(1000);
            Property(c => c.cac_tipocampo).IsRequired();

            // cac_id is database-generated and read back by EF after insert.
            Property(c => c.cac_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
