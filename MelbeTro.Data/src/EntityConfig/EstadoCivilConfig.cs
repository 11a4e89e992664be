/*
 * Maps EstadoCivil to table estadocivil in schema public. It has a required description of up to
 * 70 characters and a key that the database generates on insert and EF reads back after the save.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class EstadoCivilConfig : EntityTypeConfiguration<EstadoCivil>
    {
        public EstadoCivilConfig()
        {
            ToTable("estadocivil", "public");
            HasKey(ec => ec.ecv_id);

            Property(ec => ec.ecv_descricao).IsRequired().HasMaxLength(70);

            Property(ec => ec.ecv_id)                
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }
    }
}
