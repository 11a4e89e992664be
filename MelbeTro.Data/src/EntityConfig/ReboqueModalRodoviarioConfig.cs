/*
 * Maps ReboqueModalRodoviario to table reboquemodalrodoviario in schema public, keyed by a
 * database-generated rmr_id.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ReboqueModalRodoviarioConfig : EntityTypeConfiguration<ReboqueModalRodoviario>
    {
        public ReboqueModalRodoviarioConfig()
        {
            //**********************************
            //Configurações para a entidade ReboqueModalRodoviario
            //**********************************
            this.ToTable("reboquemodalrodoviario", "public");
            this.HasKey(e => e.rmr_id);

            // Each row must carry both rod_id and vei_id. No navigation or foreign key
            // relationship is configured for either column here.
            this.Property(e => e.rod_id)
                .IsRequired();

            this.Property(e => e.vei_id)
                .IsRequired();

            this.Property(e => e.rmr_id)
                .HasDatabaseGeneratedOption(
                    DatabaseGeneratedOption.Identity);

        }
    }
}
