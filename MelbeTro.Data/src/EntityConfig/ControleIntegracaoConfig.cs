/*
 * Maps ControleIntegracao onto public.controleintegracao with a database-generated cti_id key and
 * caps cti_entidade, cti_pk_entidade, cti_codigointegracao and cti_sistema at 100 characters each,
 * none of them marked required.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ControleIntegracaoConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<ControleIntegracao>
    {
        public ControleIntegracaoConfig()
        {
            this.ToTable("controleintegracao", "public");

            this.HasKey(c => c.cti_id);

            this.Property(c => c.cti_entidade).HasMaxLength(100);

            this.Property(c => c.cti_pk_entidade).HasMaxLength(100);

            this.Property(c => c.cti_codigointegracao).HasMaxLength(100);

            this.Property(c => c.cti_sistema).HasMaxLength(100);

            this.Property(c => c.cti_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
