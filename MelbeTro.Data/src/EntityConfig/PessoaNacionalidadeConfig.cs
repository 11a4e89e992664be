/*
 * Entity Framework mapping that stores PessoaNacionalidade in table pessoanacionalidade of schema
 * public, keyed by pen_id, with pen_observacao limited to 200 characters.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class PessoaNacionalidadeConfig : EntityTypeConfiguration<PessoaNacionalidade>
    {
        public PessoaNacionalidadeConfig()
        {
            ToTable("pessoanacionalidade", "public");
            HasKey(pn => pn.pen_id);
            Property(pn => pn.pen_observacao).HasMaxLength(200);
            // EF leaves pen_id out of inserts and reads back the value the database generates.
            Property(pn => pn.pen_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }

    }
}
