/*
 * Maps ParametrosLocalSped to table parametroslocalsped in schema public, keyed by a
 * database-generated pls_id. It caps two code strings and enforces one row per loc_id.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ParametrosLocalSpedConfig : EntityTypeConfiguration<ParametrosLocalSped>
    {
        public ParametrosLocalSpedConfig()
        {
            //**********************************
            //Configurações para a entidade ParametrosLocalSped
            //**********************************
            this.ToTable("parametroslocalsped", "public");
            this.HasKey(c => c.pls_id);

            // pls_codigoreceita and pls_contacontabilestoque are nullable strings of up to 12
            // characters each.
            this.Property(c => c.pls_codigoreceita)
                .HasMaxLength(12);

            this.Property(c => c.pls_contacontabilestoque)
                .HasMaxLength(12);

            // The unique index on loc_id makes the database reject a second row with a loc_id
            // already present. That rejection surfaces from SaveChanges as an update exception
            // rather than as a validation error.
            this.HasIndex(pa => pa.loc_id).IsUnique();


            this.Property(c => c.pls_id)
             .HasDatabaseGeneratedOption(
                 DatabaseGeneratedOption.Identity);

        }
    }
}
