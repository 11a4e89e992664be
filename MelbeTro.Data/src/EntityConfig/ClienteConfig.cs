/*
 * Configures how Entity Framework maps Cliente onto public.cliente: cli_id is a database-generated
 * key, several columns are required, and text columns get length limits.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ClienteConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Cliente>
    {
        public ClienteConfig()
        {
            this.ToTable("cliente", "public");

            this.HasKey(c => c.cli_id);

            this.Property(c => c.cli_codigo)
                .IsRequired();

            this.Property(c => c.cli_observacao)
                .HasMaxLength(2000);

            this.Property(c => c.cli_ativo)
                .IsRequired();

            this.Property(c => c.cli_datainclusao)
                .IsRequired();

            this.Property(c => c.cli_prospect)
                .IsOptional();

            this.Property(c => c.codigo_integracao)
                .HasMaxLength(100);

            // Only registers the property, so its column follows the framework's default
            // conventions.
            this.Property(c => c.cli_calcularetencao);

            // Precision 7, scale 4 allows three digits before the point and four after, so 2.5 is
            // stored as 2.5000 and 1000 does not fit.
            this.Property(c => c.cli_percabatimentoboleto)
                .HasPrecision(7, 4);

            this.Property(c => c.cli_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
