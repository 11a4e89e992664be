/*
 * Maps extra field values for sellers to vendedorcampoadicional. The row needs a field id
 * (cac_id), a seller id (ven_id) and a value.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class VendedorCampoAdicionalConfig : EntityTypeConfiguration<VendedorCampoAdicional>
    {
        public VendedorCampoAdicionalConfig()
        {
            //Table/Key
            ToTable("vendedorcampoadicional", "public");
            HasKey(v => v.vca_id);

            //Properties
            Property(v => v.cac_id)
                .IsRequired();

            Property(v => v.ven_id)
                .IsRequired();

            // This explicit limit of 8000 takes precedence over the 255-character string default
            // in the context.
            Property(v => v.vca_valor)
                .IsRequired()
                .HasMaxLength(8000);

            //Conventions
            Property(v => v.vca_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
