/*
 * Maps ContratoServicoItem to the contratoservicoitem table with an identity key, a required
 * quantity with three decimals and a required observation.
 */
using MelbeTro.Domain;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ContratoServicoItemConfig : EntityTypeConfiguration<ContratoServicoItem>
    {
        public ContratoServicoItemConfig()
            : base()
        {
            ToTable("contratoservicoitem", "public");

            HasKey(ip => ip.cti_id);

            Property(ip => ip.cti_id)
                .IsRequired();

            // Precision (16, 3) allows 13 integer digits, so a quantity of 2.5 is held as 2.500.
            Property(ip => ip.cti_qtde)
                .IsRequired()
                .HasPrecision(16,3);

            Property(ip => ip.cti_observacao)
                .IsRequired()
                .HasMaxLength(500);

            //AUTO-INCREMENT
            Property(h => h.cti_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
