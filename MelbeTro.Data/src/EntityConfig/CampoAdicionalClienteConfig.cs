/*
 * Maps CampoAdicionalCliente onto public.campoadicionalcliente, requiring a cac_id, line, column
 * and size for each row plus an HTML fragment.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class CampoAdicionalClienteConfig : EntityTypeConfiguration<CampoAdicionalCliente>
    {
        public CampoAdicionalClienteConfig()
        {
            ToTable("campoadicionalcliente", "public");
            HasKey(c => c.cal_id);

            Property(c => c.cal_linha).IsRequired();
            Property(c => c.cac_id).IsRequired();
            Property(c => c.cal_coluna).IsRequired();
            Property(c => c.cal_tamanho).IsRequired();
            // cal_html is the only string here and allows up to 5000 characters; EF validation
            // rejects longer values on save.
            Property(c => c.cal_html).IsRequired().HasMaxLength(5000);

            // cal_id is assigned by the database on insert.
            Property(c => c.cal_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
