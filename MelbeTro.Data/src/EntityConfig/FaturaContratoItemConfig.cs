/*
 * Maps FaturaContratoItem to the faturacontratoitem table with an identity key. It uses the same
 * precisions as the unit value, quantity and discount of ContratoServicoItemValor.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class FaturaContratoItemConfig : EntityTypeConfiguration<FaturaContratoItem>
    {
        public FaturaContratoItemConfig()
            : base()
        {
            ToTable("faturacontratoitem", "public");

            HasKey(f => f.fci_id);

            Property(f => f.fci_valorunitario)
                .HasPrecision(16, 6);

            Property(f => f.fci_qtde)
                .HasPrecision(16, 3);

            // Scale 2 stores the discount with two decimals, as in 35.90.
            Property(f => f.fci_valordesconto)
                .HasPrecision(18, 2);

            //AUTO-INCREMENT
            Property(f => f.fci_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
