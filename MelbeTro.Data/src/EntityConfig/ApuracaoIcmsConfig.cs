/*
 * Maps the ApuracaoIcms entity to the apuracaoicms table in the public schema, with a generated
 * key and required start and end dates.
 */
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ApuracaoIcmsConfig : EntityTypeConfiguration<ApuracaoIcms>
    {
        public ApuracaoIcmsConfig()
        {
            ToTable("apuracaoicms", "public");

            HasKey(a => a.icm_id);
            // Both dates are NOT NULL, so a row must carry its start and end dates.
            Property(a => a.icm_datainicioapuracao).IsRequired();
            Property(a => a.icm_datafinalapuracao).IsRequired();
            // The database assigns icm_id on insert.
            Property(a => a.icm_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
