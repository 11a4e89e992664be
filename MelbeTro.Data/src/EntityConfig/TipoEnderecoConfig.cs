/*
 * Maps TipoEndereco to public.tipoendereco: the description is required and capped at 100
 * characters, the active flag is non-nullable, and the database generates the key on insert.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TipoEnderecoConfig : EntityTypeConfiguration<TipoEndereco>
    {
        public TipoEnderecoConfig()
        {
            this.ToTable("tipoendereco", "public");
            this.HasKey(te => te.tpe_id);
            this.Property(te => te.tpe_descricao).IsRequired().HasMaxLength(100);
            this.Property(te => te.tpe_ativo).IsRequired();
            this.Property(te => te.tpe_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
