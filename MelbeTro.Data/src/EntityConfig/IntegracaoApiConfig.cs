/*
 * Maps IntegracaoApi onto public.integracaoapi. Each row belongs to a required emp_id, holds
 * length-limited URL, token and JSON text, and has a required int_ativo flag.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class IntegracaoApiConfig : EntityTypeConfiguration<IntegracaoApi>
    {
        public IntegracaoApiConfig()
        {
            this.ToTable("integracaoapi", "public");

            this.HasKey(a => a.int_id);

            this.Property(a => a.emp_id).IsRequired();
            
            this.Property(a => a.int_urlbase).HasMaxLength(200);
            this.Property(a => a.int_token).HasMaxLength(200);
            // int_configjson allows up to 5000 characters, far more than the 200 allowed for
            // int_urlbase and int_token.
            this.Property(a => a.int_configjson).HasMaxLength(5000);

            // int_ativo must be present on every row.
            this.Property(a => a.int_ativo).IsRequired();

            this.Property(a => a.int_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
