/*
 * Maps SPED version records to versaosped with a generated key. The type, start date, end date,
 * layout and version are all required.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class VersaoSpedConfig : EntityTypeConfiguration<VersaoSped>
    {

        public VersaoSpedConfig()
        {
            //Table/Key
            ToTable("versaosped", "public");
            HasKey(v => v.ver_id);

            //Properties
            Property(v => v.ver_tiposped)
                .IsRequired();

            Property(v => v.ver_datainicio)
                .IsRequired();

            Property(v => v.ver_datafim)
                .IsRequired();

            // The layout code holds at most 3 characters and the version string at most 10.
            Property(v => v.ver_layout)
                .IsRequired()
                .HasMaxLength(3);

            Property(v => v.ver_versao)
                .IsRequired()
                .HasMaxLength(10);

            //Conventions
            Property(v => v.ver_id)
               .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }

    }
}
