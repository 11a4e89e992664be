/*
 * Maps ContaPagarReceberLote to public.contapagarreceberlote, marking which columns must hold a
 * value, capping text lengths and letting the database generate lpr_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ContaPagarReceberLoteConfig : EntityTypeConfiguration<ContaPagarReceberLote>
    {
        public ContaPagarReceberLoteConfig()
        {
            ToTable("contapagarreceberlote", "public");

            HasKey(c => c.lpr_id);

            // Each IsRequired call here makes its column NOT NULL, so a row saved without loc_id,
            // usu_id, lpr_pagarreceber, lpr_numeroparcelas, lpr_datainclusao or lpr_estornado
            // fails.
            Property(c => c.loc_id)
                .IsRequired();

            Property(c => c.usu_id)
                .IsRequired();

            Property(c => c.lpr_pagarreceber)
                .IsRequired();

            Property(c => c.lpr_numeroparcelas)
                .IsRequired();

            Property(c => c.lpr_observacao)
                .HasMaxLength(500);

            Property(c => c.lpr_descricao)
                .HasMaxLength(255);

            Property(c => c.lpr_numerodocumento)
                .HasMaxLength(20);

            Property(c => c.lpr_datainclusao)
                .IsRequired();

            Property(c => c.lpr_estornado)
                .IsRequired();

            // The database assigns lpr_id on insert, and Entity Framework reads it back into the
            // entity after saving.
            Property(c => c.lpr_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
