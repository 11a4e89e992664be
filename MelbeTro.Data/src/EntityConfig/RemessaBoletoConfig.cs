/*
 * Maps the RemessaBoleto entity to public.remessaboleto, capping the lengths of ban_id and the
 * file name and fixing the decimal precision of the total.
 */
namespace MelbeTro.Data.EntityConfig
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using MelbeTro.Domain.Entities;

    public class RemessaBoletoConfig : EntityTypeConfiguration<RemessaBoleto>
    {
        public RemessaBoletoConfig()
        {
            ToTable("remessaboleto", "public");

            HasKey(r => r.rem_id);

            Property(r => r.ban_id).HasMaxLength(5);
            Property(r => r.rem_nomearquivoremessa).HasMaxLength(50);
            // Precision 16 with scale 2 allows 14 integer digits and 2 decimals, so the largest
            // total is 99999999999999.99.
            Property(r => r.rem_valortotal).HasPrecision(16, 2);

            Property(r => r.rem_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
