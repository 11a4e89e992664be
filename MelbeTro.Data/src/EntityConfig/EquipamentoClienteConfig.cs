/*
 * Maps EquipamentoCliente to table equipamentocliente in schema public. It is keyed by a
 * database-generated eqp_id, and two required text columns are capped at 150 characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class EquipamentoClienteConfig : EntityTypeConfiguration<EquipamentoCliente>
    {
        public EquipamentoClienteConfig()
        {
            //**********************************
            //Configurações para a entidade EquipamentoCliente
            //**********************************

            this.ToTable("equipamentocliente", "public");
            this.HasKey(to => to.eqp_id);

            // Both eqp_identificacao and eqp_descricao map to NOT NULL columns of at most 150
            // characters. A null or a longer value fails model validation when validation is
            // enabled.
            this.Property(to => to.eqp_identificacao)
                .IsRequired()
                .HasMaxLength(150);

            this.Property(to => to.eqp_descricao)
                .IsRequired()
                .HasMaxLength(150);

            this.Property(e => e.eqp_id)
                .HasDatabaseGeneratedOption(
                   DatabaseGeneratedOption.Identity);
        }
    }
}
