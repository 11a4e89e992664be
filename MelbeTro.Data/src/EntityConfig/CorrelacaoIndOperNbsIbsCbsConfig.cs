/*
 * Maps CorrelacaoIndOperNbsIbsCbs to public.correlacaoindopernbsibscbs with a database-generated
 * cor_id key and two short code columns.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CorrelacaoIndOperNbsIbsCbsConfig : EntityTypeConfiguration<CorrelacaoIndOperNbsIbsCbs>
    {
        public CorrelacaoIndOperNbsIbsCbsConfig()
        {
            ToTable("correlacaoindopernbsibscbs", "public");
            HasKey(i => i.cor_id);

            // cor_codigosvlc116 holds at most four characters and cor_nbs at most nine.
            Property(i => i.cor_codigosvlc116)
                .HasMaxLength(4);

            Property(i => i.cor_nbs)
                .HasMaxLength(9);

            // cor_id is filled in by the database when a row is inserted.
            Property(i => i.cor_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
