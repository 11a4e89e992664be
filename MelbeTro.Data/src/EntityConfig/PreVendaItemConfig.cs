/*
 * Maps PreVendaItem onto public.prevendaitem. Quantity, sequence and unit price are required,
 * while discount and surcharge are optional.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class PreVendaItemConfig : EntityTypeConfiguration<PreVendaItem>
    {
        public PreVendaItemConfig()
        {
            this.ToTable("prevendaitem", "public");

            this.HasKey(p => p.pri_id);

            // Quantity keeps three decimals, for example 2.500, with up to 13 integer digits.
            this.Property(p => p.pri_qtde).IsRequired().HasPrecision(16, 3);

            this.Property(p => p.pri_sequencia).IsRequired();

            // Unit price keeps six decimals, for example 1.234567, with at most 10 integer digits.
            this.Property(p => p.pri_valorunitario).IsRequired().HasPrecision(16, 6);

            // pri_valordesconto and pri_valoracrescimo are optional and keep two decimals.
            this.Property(p => p.pri_valordesconto).HasPrecision(18, 2);

            this.Property(n => n.pri_valoracrescimo).HasPrecision(18, 2);

            this.Property(p => p.pri_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
