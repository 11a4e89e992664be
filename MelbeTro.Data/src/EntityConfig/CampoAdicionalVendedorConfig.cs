/*
 * Maps CampoAdicionalVendedor to the campoadicionalvendedor table in the public schema, requiring
 * cav_linha, cac_id, cav_coluna, cav_tamanho and cav_html.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CampoAdicionalVendedorConfig : EntityTypeConfiguration<CampoAdicionalVendedor>
    {
        public CampoAdicionalVendedorConfig()
        {
            ToTable("campoadicionalvendedor", "public");

            HasKey(c => c.cav_id);

            Property(c => c.cav_linha).IsRequired();
            Property(c => c.cac_id).IsRequired();
            Property(c => c.cav_coluna).IsRequired();
            Property(c => c.cav_tamanho).IsRequired();
            // The HTML column may not be null and is limited to 5000 characters.
            Property(c => c.cav_html).IsRequired().HasMaxLength(5000);

            // cav_id is produced by the database on insert and read back into the entity.
            Property(c => c.cav_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
