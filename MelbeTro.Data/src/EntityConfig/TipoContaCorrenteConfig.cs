/*
 * Maps TipoContaCorrente to public.tipocontacorrente, with a required description of at most 150
 * characters, a required account-type column and a key that the database generates on insert.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TipoContaCorrenteConfig : EntityTypeConfiguration<TipoContaCorrente>
    {
        public TipoContaCorrenteConfig()
        {
            this.ToTable("tipocontacorrente", "public");
            this.HasKey(t => t.tcc_id);
            this.Property(t => t.tcc_descricao).IsRequired().HasMaxLength(150);
            this.Property(t => t.tcc_tipoconta).IsRequired();
            this.Property(t => t.tcc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
