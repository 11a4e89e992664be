/*
 * Maps ControleCaixa onto public.controlecaixa. The opening columns (pdv_id, usu_id, opening time
 * and opening value) are required. Closing time, closing value, observation and ctx_quebracaixa
 * are optional, so a row can be stored before any closing data exists.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ControleCaixaConfig : EntityTypeConfiguration<ControleCaixa>
    {
        public ControleCaixaConfig()
        {
            ToTable("controlecaixa", "public");

            HasKey(c => c.ctx_id);

            Property(c => c.pdv_id)
               .IsRequired();

            Property(c => c.usu_id)
               .IsRequired();

            Property(c => c.ctx_datahoraabertura)
               .IsRequired();

            Property(c => c.ctx_valorabertura)
               .IsRequired();

            // From here down the columns are nullable; code reading a row must expect NULL in them
            // until they are filled in.
            Property(c => c.ctx_datahorafechamento)
               .IsOptional();

            Property(c => c.ctx_valorfechamento)
               .IsOptional();

            Property(c => c.ctx_observacao)
               .IsOptional();

            Property(c => c.ctx_quebracaixa)
               .IsOptional();

            // Esta diretiva deve ser reservada para todas as  colunas tipo Autoincremento
            // para validar na gravação caso não seja inserido nenhum dado nesta coluna.
            Property(c => c.ctx_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            
        }
    }
}
