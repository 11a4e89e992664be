/*
 * Maps items of a conditional sale to vendacondicionalitem. Only prg_id is optional, and the
 * decimal columns carry explicit precision.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class VendaCondicionalItemConfig : EntityTypeConfiguration<VendaCondicionalItem>
    {
        public VendaCondicionalItemConfig()
        {
            //Table/Key
            ToTable("vendacondicionalitem", "public");
            HasKey(i => i.vci_id);

            //Properties
            Property(i => i.vnc_id)
                .IsRequired();

            Property(i => i.pro_id)
                .IsRequired();

            Property(i => i.prg_id)
                .IsOptional();

            Property(i => i.vci_sequencia)
                .IsRequired();

            // Precision (16, 5) allows 11 digits before the decimal point and 5 after, for example
            // 12345678901.12345. vci_devolvido uses the same scale.
            Property(i => i.vci_quantidade)
                .IsRequired()
                .HasPrecision(16, 5);

            // Precision (15, 3) keeps 12 integer digits and 3 decimals for the unit price.
            Property(i => i.vci_valorun)
                .IsRequired()
                .HasPrecision(15, 3);

            Property(i => i.vci_devolvido)
                .IsRequired()
                .HasPrecision(16, 5);

            //Conventions
            Property(i => i.vci_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
