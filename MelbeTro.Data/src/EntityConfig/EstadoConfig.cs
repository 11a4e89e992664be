/*
 * Maps Estado to table estado in schema public with a database-generated key. The two-character
 * sigla and the status are required, while the descriptive and code columns are optional, each
 * with its own length limit.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class EstadoConfig : EntityTypeConfiguration<Estado>
    {
        public EstadoConfig()
        {
            ToTable("estado", "public");
            HasKey(e => e.est_id);

            Property(e => e.est_descricao).HasMaxLength(200);

            Property(e => e.est_sigla).IsRequired().HasMaxLength(2);

            Property(e => e.est_codigocno).HasMaxLength(20);

            Property(e => e.est_status).IsRequired();

            Property(e => e.est_siglanfeexterior).HasMaxLength(2);

            Property(e => e.est_formatotelefone).HasMaxLength(20);

            // Precision 18 with scale 2 allows up to 16 digits before the point and 2 after, for
            // example 123.45. The column may also be null.
            Property(e => e.est_valornfcesemconsumidor).IsOptional().HasPrecision(18, 2);

            Property(e => e.est_idcsrt).HasMaxLength(2);

            Property(e => e.est_idcsrthom).HasMaxLength(2);

            Property(e => e.est_codigocsrt).HasMaxLength(50);

            Property(e => e.est_codigocsrthom).HasMaxLength(50);

            Property(e => e.est_id)                
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }
    }
}
