/*
 * Maps ClienteCampoAdicional onto public.clientecampoadicional for Entity Framework, with a
 * database-generated cca_id key, non-nullable cac_id and cli_id columns, and cca_valor capped at
 * 8000 characters.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ClienteCampoAdicionalConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<ClienteCampoAdicional>
    {
        public ClienteCampoAdicionalConfig()
        {
            this.ToTable("clientecampoadicional", "public");

            this.HasKey(c => c.cca_id);

            this.Property(c => c.cac_id)
                .IsRequired();

            this.Property(c => c.cli_id)
                .IsRequired();

            this.Property(c => c.cca_valor)
                .HasMaxLength(8000);

            this.Property(c => c.cca_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
