/*
 * Maps TributacaoIcms to public.tributacaoicms, with a required description of up to 100
 * characters, a required active flag, an optional integration code of up to 100 characters and a
 * database-generated key.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TributacaoIcmsConfig : EntityTypeConfiguration<TributacaoIcms>
    {
        public TributacaoIcmsConfig()
        {
            this.ToTable("tributacaoicms", "public");
            this.HasKey(ti => ti.icm_id);
            this.Property(ti => ti.icm_descricao).IsRequired().HasMaxLength(100);
            this.Property(ti => ti.icm_ativo).IsRequired();
            this.Property(ti => ti.codigo_integracao).HasMaxLength(100);
            this.Property(ti => ti.icm_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
