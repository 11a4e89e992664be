/*
 * Maps CteSeguro to the cteseguro table, keyed by an identity cse_id, with a required cte_id and
 * cse_responsavel and length-limited text columns for cse_nomeseguradora and cse_numeroapolice.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class CteSeguroConfig : EntityTypeConfiguration<CteSeguro>
    {
        public CteSeguroConfig()
            : base()
        {
            ToTable("cteseguro", "public");

            HasKey(n => n.cse_id);

            Property(n => n.cte_id)
                .IsRequired();

            Property(n => n.cse_responsavel)
                .IsRequired();

            // cse_nomeseguradora is limited to 30 characters and cse_numeroapolice to 20, so
            // longer values must be shortened before saving.
            Property(n => n.cse_nomeseguradora)
                .HasMaxLength(30);

            Property(n => n.cse_numeroapolice)
                .HasMaxLength(20);

            //AUTO-INCREMENT
            Property(n => n.cse_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
