/*
 * Maps the SaldosContaCorrente entity to public.saldoscontacorrente, and every row requires a
 * ctc_id, a date-time and a balance.
 */
namespace MelbeTro.Data.EntityConfig
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using MelbeTro.Domain.Entities;

    public class SaldosContaCorrenteConfig : EntityTypeConfiguration<SaldosContaCorrente>
    {
        public SaldosContaCorrenteConfig()
        {
            ToTable("saldoscontacorrente", "public");

            HasKey(s => s.scc_id);

            Property(s => s.ctc_id).IsRequired();
            Property(s => s.scc_datahora).IsRequired();
            Property(s => s.scc_saldo).IsRequired();
            // The database generates scc_id, so new rows are inserted without it and receive it
            // back after saving.
            Property(s => s.scc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
