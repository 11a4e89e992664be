/*
 * Maps CodigoDevolucaoCheque onto public.codigodevolucaocheque with cmc_id as key and no explicit
 * generation option, so the key follows the default convention; the description is required and
 * limited to 200 characters.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class CodigoDevolucaoChequeConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<CodigoDevolucaoCheque>
    {
        public CodigoDevolucaoChequeConfig()
        {
            this.ToTable("codigodevolucaocheque", "public");

            this.HasKey(c => c.cmc_id);

            this.Property(c => c.cmc_descricao)
                .HasMaxLength(200)
                .IsRequired();

            this.Property(c => c.cmc_classificacao)
                .HasMaxLength(100);
        }
    }
}
