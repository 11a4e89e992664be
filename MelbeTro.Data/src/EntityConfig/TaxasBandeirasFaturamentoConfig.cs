/*
 * Maps the TaxasBandeirasFaturamento entity to the public.taxasbandeirasfaturamento table for
 * Entity Framework. The minimum sales total and both default rates (credit and debit) are
 * non-nullable, and the database generates the key.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TaxasBandeirasFaturamentoConfig : EntityTypeConfiguration<TaxasBandeirasFaturamento>
    {
        public TaxasBandeirasFaturamentoConfig()
        {
            this.ToTable("taxasbandeirasfaturamento", "public");
            this.HasKey(x => x.tbf_id);
            this.Property(x => x.tbf_totalvendasmin).IsRequired();
            this.Property(x => x.tbf_taxapadraocredito).IsRequired();
            this.Property(x => x.tbf_taxapadraodebito).IsRequired();
            // With Identity, the key is left unset on insert and is filled in from the database
            // after the save.
            this.Property(x => x.tbf_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }

    }
}
