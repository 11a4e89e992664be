/*
 * Maps CondicaoPagamento onto public.condicaopagamento. emp_id and a description of up to 50
 * characters are required, two decimals are optional, and the key is generated by the database.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using MelbeTro.Helpers;

namespace MelbeTro.Data.EntityConfig
{
    public class CondicaoPagamentoConfig : EntityTypeConfiguration<CondicaoPagamento>
    {
        public CondicaoPagamentoConfig()
        {
            ToTable("condicaopagamento", "public");

            HasKey(c => c.cpg_id);

            Property(c => c.emp_id)
                .IsRequired();

            // Precision 7, scale 4 leaves three digits before the point and four after, so the
            // largest storable value is 999.9999; cpg_percentualjuros below uses the same limits.
            Property(c => c.cpg_descontopadrao)
                .IsOptional()
                .HasPrecision(7, 4);

            Property(c => c.cpg_percentualjuros)
                .IsOptional()
                .HasPrecision(7, 4);

            Property(c => c.cpg_descricao)
                .IsRequired()
                .HasMaxLength(50);

            // Identity makes the database assign cpg_id on insert.
            Property(c => c.cpg_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }
    }
}
