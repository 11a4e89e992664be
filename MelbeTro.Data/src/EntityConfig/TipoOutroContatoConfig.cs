/*
 * Maps TipoOutroContato to public.tipooutrocontato, with a required description of up to 150
 * characters, a required active flag and a database-generated key.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TipoOutroContatoConfig : EntityTypeConfiguration<TipoOutroContato>
    {
        public TipoOutroContatoConfig()
        {
            this.ToTable("tipooutrocontato", "public");
            this.HasKey(tc => tc.toc_id);
            this.Property(tc => tc.toc_descricao).IsRequired().HasMaxLength(150);
            this.Property(tc => tc.toc_ativo).IsRequired();
            this.Property(tc => tc.toc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
