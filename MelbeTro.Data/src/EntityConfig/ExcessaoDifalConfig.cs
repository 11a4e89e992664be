/*
 * Maps ExcessaoDifal to table excessaodifal in schema public with a database-generated key. It has
 * a required two-character destination state, required exemption and active flags, and two
 * required decimal percentages.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ExcessaoDifalConfig : EntityTypeConfiguration<ExcessaoDifal>
    {
        public ExcessaoDifalConfig()
        {
            ToTable("excessaodifal", "public");
            HasKey(e => e.exd_id);
            
            Property(e => e.exd_ufdestino)
                      .IsRequired()
                      .HasMaxLength(2);


            // Precision 7 with scale 4 leaves three digits before the point, so values run up to
            // 999.9999; for example, 12.5 is stored as 12.5000.
            Property(e => e.exd_percreducaobc)
                .HasPrecision(7, 4)
               .IsRequired();

            Property(e => e.exd_percaliquota)
                .HasPrecision(7, 4)
                  .IsRequired();

            Property(e => e.exd_isento)
                .IsRequired();

            Property(e => e.exd_ativo)
                .IsRequired();


            Property(e => e.exd_id)
               .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
