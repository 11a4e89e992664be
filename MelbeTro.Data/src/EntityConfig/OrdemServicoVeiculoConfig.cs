/*
 * Maps OrdemServicoVeiculo to table ordemservicoveiculo in schema public, keyed by a
 * database-generated orv_id. It requires ped_id and limits the plate and two description strings.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class OrdemServicoVeiculoConfig : EntityTypeConfiguration<OrdemServicoVeiculo>
    {
        public OrdemServicoVeiculoConfig()
        {
            //**********************************
            //Configurações para a entidade OrdemServicoVeiculo
            //**********************************

            this.ToTable("ordemservicoveiculo", "public");
            this.HasKey(o => o.orv_id);

            this.Property(o => o.ped_id)
                .IsRequired();

            this.Property(o => o.vec_id);

            // orv_placa accepts at most 7 characters. orv_descricaoproblema and
            // orv_descricaoservico below each accept up to 500, and all three stay nullable.
            this.Property(o => o.orv_placa)
                .HasMaxLength(7);

            this.Property(o => o.orv_descricaoproblema)
                .HasMaxLength(500);

            this.Property(o => o.orv_descricaoservico)
                .HasMaxLength(500);

            this.Property(e => e.orv_id)
                .HasDatabaseGeneratedOption(
                   DatabaseGeneratedOption.Identity);
        }
    }
}
