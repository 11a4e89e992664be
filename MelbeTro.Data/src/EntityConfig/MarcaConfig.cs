/*
 * Maps Marca to public.marca with a database-generated mar_id, a required name of up to 50
 * characters, a required active flag and an optional codigo_integracao of up to 100 characters.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class MarcaConfig : EntityTypeConfiguration<Marca>
    {
        public MarcaConfig()
        {
            ToTable("marca", "public");

            HasKey(m => m.mar_id);

            Property(m => m.mar_nome)
                .IsRequired()
                .HasMaxLength(50);

            Property(m => m.mar_ativa)
                .IsRequired();

            Property(m => m.codigo_integracao)
                .HasMaxLength(100);

            // Precision 5 with scale 2 leaves three digits before the point, so the largest
            // discount that can be stored is 999.99.
            Property(m => m.mar_descontomaximo)
                .HasPrecision(5, 2);

            Property(m => m.mar_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
