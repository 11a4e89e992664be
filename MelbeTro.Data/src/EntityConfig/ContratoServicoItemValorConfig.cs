/*
 * Maps ContratoServicoItemValor to the contratoservicoitemvalor table, fixing the precision of the
 * unit value, quantity and discount percentage under an identity civ_id.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ContratoServicoItemValorConfig : EntityTypeConfiguration<ContratoServicoItemValor>
    {
        public ContratoServicoItemValorConfig()
            : base()
        {
            ToTable("contratoservicoitemvalor", "public");

            HasKey(ip => ip.civ_id);

            Property(ip => ip.civ_id)
                .IsRequired();

            // Six decimal places let a unit value such as 0.123456 be kept exactly, with up to ten
            // integer digits.
            Property(ip => ip.civ_valorunitario)
                .HasPrecision(16, 6);

            Property(ip => ip.civ_qtde)
                .HasPrecision(16, 3);

            // Unlike the other percentages mapped here, the discount percentage uses scale 2, so
            // 12.345 cannot be stored exactly.
            Property(ip => ip.civ_percentualdesconto)
                .HasPrecision(18, 2);

            //AUTO-INCREMENT
            Property(h => h.civ_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
