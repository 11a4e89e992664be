/*
 * Maps operation parameter values to valorparametrooperacao with a generated key. pop_id and
 * vpa_value are limited to 10 characters and vpa_descricao to 100, below the default of 255.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ValorParametroOperacaoConfig : EntityTypeConfiguration<ValorParametroOperacao>
    {
        public ValorParametroOperacaoConfig()
        {
            //Table/Key
            ToTable("valorparametrooperacao", "public");
            HasKey(v => v.vpa_id);

            //Properties
            Property(v => v.pop_id)
                .HasMaxLength(10);

            Property(v => v.vpa_descricao)
                .IsRequired()
                .HasMaxLength(100);

            Property(v => v.vpa_valor)
                .IsRequired()
                .HasMaxLength(10);

            //Conventions
            Property(v => v.vpa_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
