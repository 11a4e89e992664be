/*
 * Maps TransportadorVeiculo to public.transportadorveiculo. Each vehicle is tied to a required
 * trn_id, the plate, state and descriptive texts get fixed length limits, and the database
 * generates the key.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TransportadorVeiculoConfig : EntityTypeConfiguration<TransportadorVeiculo>
    {
        public TransportadorVeiculoConfig()
        {
            this.ToTable("transportadorveiculo", "public");
            this.HasKey(t => t.trv_id);
            this.Property(t => t.trn_id).IsRequired();
            // A plate longer than 7 characters, or a state code longer than 2, fails Entity
            // Framework validation when saving.
            this.Property(t => t.trv_placa).HasMaxLength(7).IsRequired();
            this.Property(t => t.trv_uf).HasMaxLength(2).IsRequired();
            this.Property(t => t.trv_observacao).HasMaxLength(100);
            this.Property(t => t.trv_marca).HasMaxLength(30);
            this.Property(t => t.trv_modelo).HasMaxLength(30);
            this.Property(t => t.trv_rntc).HasMaxLength(20);
            this.Property(t => t.trv_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
