/*
 * Maps TipoTelefone to public.tipotelefone, with a required description of up to 100 characters, a
 * required active flag and a key generated by the database.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TipoTelefoneConfig : EntityTypeConfiguration<TipoTelefone>
    {
        public TipoTelefoneConfig()
        {
            this.ToTable("tipotelefone", "public");
            this.HasKey(tt => tt.tpt_id);
            this.Property(tt => tt.tpt_descricao).IsRequired().HasMaxLength(100);
            this.Property(tt => tt.tpt_ativo).IsRequired();
            this.Property(tt => tt.tpt_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
