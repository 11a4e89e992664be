/*
 * Maps ProvedorEmail to provedoremail, with a required provider name, server address, port and SSL
 * flag, and with loc_id and pem_linkajuda optional.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ProvedorEmailConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<ProvedorEmail>
    {
        public ProvedorEmailConfig()
        {
            this.ToTable("provedoremail", "public");
            this.HasKey(p => p.pem_id);
            // Because loc_id is optional, a provider row can be saved with no loc_id value.
            this.Property(p => p.loc_id).IsOptional();
            this.Property(p => p.pem_nomeprovedor).IsRequired().HasMaxLength(20);
            // No length is set, so the address column takes the provider's default width.
            this.Property(p => p.pem_enderecoservidor).IsRequired();
            this.Property(p => p.pem_portaservidor).IsRequired();
            this.Property(p => p.pem_utilizassl).IsRequired();
            this.Property(p => p.pem_linkajuda).IsOptional();
            this.Property(p => p.pem_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
