/*
 * Maps GrupoItemCom to public.grupoitemcom with grp_id as a key the database generates on insert.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class GrupoItemComConfig : EntityTypeConfiguration<GrupoItemCom>
    {
        public GrupoItemComConfig()
        {
            ToTable("grupoitemcom", "public");

            HasKey(c => c.grp_id);

            // Group codes are limited to three characters and descriptions to 200.
            Property(c => c.grp_codigo)
                .HasMaxLength(3);

            Property(c => c.grp_descricao)
                .HasMaxLength(200);

            Property(c => c.grp_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
