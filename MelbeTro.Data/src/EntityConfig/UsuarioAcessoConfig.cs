/*
 * Maps UsuarioAcesso to public.usuarioacesso. Each row ties a required usu_id to a required day,
 * and the database generates its key.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class UsuarioAcessoConfig : EntityTypeConfiguration<UsuarioAcesso>
    {
        public UsuarioAcessoConfig()
        {
            this.ToTable("usuarioacesso", "public");
            this.HasKey(u => u.uac_id);

            this.Property(u => u.usu_id).IsRequired();
            this.Property(u => u.uac_dia).IsRequired();
            // Start and end hours may be null, so a row can name a day without giving an hour
            // range.
            this.Property(u => u.uac_horainicial).IsOptional();
            this.Property(u => u.uac_horafinal).IsOptional();

            this.Property(b => b.uac_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
