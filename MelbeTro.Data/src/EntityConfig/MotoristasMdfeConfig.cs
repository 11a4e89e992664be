/*
 * Maps MotoristasMdfe to table motoristasmdfe in schema public, keyed by a database-generated
 * mot_id.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class MotoristasMdfeConfig : EntityTypeConfiguration<MotoristasMdfe>
    {
        public MotoristasMdfeConfig()
        {
            //**********************************
            //Configurações para a entidade MotoristasMdfe
            //**********************************
            this.ToTable("motoristasmdfe", "public");
            this.HasKey(e => e.mot_id);

            // Both fun_id and rod_id are required. Only these columns and the key are configured,
            // so other properties follow Entity Framework conventions.
            this.Property(e => e.fun_id)
                .IsRequired();

            this.Property(e => e.rod_id)
                .IsRequired();

            this.Property(e => e.mot_id)
                .HasDatabaseGeneratedOption(
                    DatabaseGeneratedOption.Identity);

        }
    }
}
