/*
 * Maps ContaPagarReceber onto public.contapagarreceber. It marks loc_id, cpr_pagarreceber,
 * cpr_numeroparcelas, cpr_datainclusao and cpr_estornado NOT NULL, leaves ctg_id nullable, and
 * limits the observation and document number text. It also puts an ordinary index on
 * cpr_estornado.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ContaPagarReceberConfig : EntityTypeConfiguration<ContaPagarReceber>
    {
        public ContaPagarReceberConfig()
        {
            ToTable("contapagarreceber", "public");

            HasKey(c => c.cpr_id);

            Property(c => c.loc_id)
                .IsRequired();

            // Nullable column, so a row can be saved without ctg_id.
            Property(c => c.ctg_id)
                .IsOptional();

            Property(c => c.cpr_pagarreceber)
                .IsRequired();

            Property(c => c.cpr_numeroparcelas)
                .IsRequired();

            Property(c => c.cpr_observacao)
                .HasMaxLength(500);

            Property(c => c.cpr_numerodocumento)
                .HasMaxLength(20);

            Property(c => c.cpr_datainclusao)
                .IsRequired();

            Property(c => c.cpr_estornado)
                .IsRequired();
            
            // Esta diretiva deve ser reservada para todas as  colunas tipo Autoincremento
            // para validar na gravação caso não seja inserido nenhum dado nesta coluna.
            Property(c => c.cpr_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // Calling Property again on cpr_estornado returns the same configuration, so the index
            // adds to the earlier IsRequired instead of replacing it. Without IsUnique the index
            // is non-unique, and any number of rows may share a value.
            Property(c => c.cpr_estornado)
                .HasColumnAnnotation("Index", new IndexAnnotation(
                    new IndexAttribute("idx_cpr_estornado")));

        }
    }
}
