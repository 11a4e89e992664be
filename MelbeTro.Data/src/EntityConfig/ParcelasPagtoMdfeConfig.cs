/*
 * Maps ParcelasPagtoMdfe onto public.parcelaspagtomdfe. Each row is one installment with a
 * required number and a required value, and the database generates prc_id.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ParcelasPagtoMdfeConfig : EntityTypeConfiguration<ParcelasPagtoMdfe>
    {
        /// <summary>
        /// Classe com dados de configuração da tabela parcelaspagtomdfe
        /// </summary>
        public ParcelasPagtoMdfeConfig()
        {
            this.ToTable("parcelaspagtomdfe", "public");

            this.HasKey(ip => ip.prc_id);
            
            this.Property(ip => ip.prc_numparcela).IsRequired();
            // Precision 15 with scale 2 allows up to 13 integer digits and two decimals, for
            // example 1500.75.
            this.Property(ip => ip.prc_valorparcela).HasPrecision(15, 2).IsRequired();

            this.Property(h => h.prc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
