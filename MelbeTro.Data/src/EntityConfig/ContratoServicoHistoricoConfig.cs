/*
 * Maps ContratoServicoHistorico to the contratoservicohistorico table. Each row records a status,
 * a timestamp and an observation against a cts_id and a usu_id, and all of these are required.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ContratoServicoHistoricoConfig : EntityTypeConfiguration<ContratoServicoHistorico>
    {
        public ContratoServicoHistoricoConfig()
            : base()
        {
            ToTable("contratoservicohistorico", "public");

            HasKey(ip => ip.csh_id);

            Property(ip => ip.cts_id)
                .IsRequired();

            Property(ip => ip.usu_id)
                .IsRequired();

            Property(ip => ip.csh_status)
                .IsRequired();

            Property(ip => ip.csh_datahora)
                .IsRequired();

            // The observation is both required and capped at 100 characters, which is shorter than
            // the 500 allowed on the contract itself, so longer text must be cut before saving.
            Property(ip => ip.csh_observacao)
                .IsRequired()
                .HasMaxLength(100);

            //AUTO-INCREMENT
            Property(h => h.csh_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
