/*
 * Maps ReboqueVeiculo to reboqueveiculo, requiring trn_id, an rbv_placa of up to 7 characters and
 * an rbv_uf of up to 2, with an optional rbv_rntc.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ReboqueVeiculoConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<ReboqueVeiculo>
    {
        public ReboqueVeiculoConfig()
        {
            this.ToTable("reboqueveiculo", "public");
            this.HasKey(r => r.rbv_id);
            this.Property(r => r.trn_id).IsRequired();
            // An rbv_placa of 8 characters exceeds the limit of 7 and does not fit the column.
            this.Property(r => r.rbv_placa).HasMaxLength(7).IsRequired();
            this.Property(r => r.rbv_uf).HasMaxLength(2).IsRequired();
            this.Property(r => r.rbv_rntc).HasMaxLength(20);
            this.Property(c => c.rbv_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
