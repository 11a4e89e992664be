/*
 * Maps OrdemServicoEquipamento to table ordemservicoequipamento in schema public, keyed by a
 * database-generated ors_id. It requires ped_id, leaves eqp_id optional and caps three description
 * fields.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class OrdemServicoEquipamentoConfig : EntityTypeConfiguration<OrdemServicoEquipamento>
    {
        public OrdemServicoEquipamentoConfig()
        {
            //**********************************
            //Configurações para a entidade OrdemServicoEquipamento
            //**********************************

            this.ToTable("ordemservicoequipamento", "public");
            this.HasKey(o => o.ors_id);

            this.Property(o => o.ped_id)
                .IsRequired();

            // IsOptional makes the eqp_id column nullable, so a row can be saved with no eqp_id
            // value at all.
            this.Property(o => o.eqp_id)
                .IsOptional();

            // ors_descricaocessorio, ors_descricaoproblema and ors_descricaoservico are each
            // nullable and limited to 500 characters.
            this.Property(o => o.ors_descricaocessorio)
                .HasMaxLength(500);

            this.Property(o => o.ors_descricaoproblema)
                .HasMaxLength(500);

            this.Property(o => o.ors_descricaoservico)
                .HasMaxLength(500);

            this.Property(e => e.ors_id)
                .HasDatabaseGeneratedOption(
                   DatabaseGeneratedOption.Identity);
        }
    }
}
