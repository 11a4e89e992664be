/*
 * Maps MetaVenda to public.metavenda: each row needs a ven_id and a value, may carry an
 * observation of up to 100 characters, and gets mtv_id from the database.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class MetaVendaConfig : EntityTypeConfiguration<MetaVenda>
    {
        public MetaVendaConfig()
        {
            ToTable("metavenda", "public");

            HasKey(m => m.mtv_id);

            Property(m => m.ven_id)
                .IsRequired();

            // Precision 16 with scale 2 allows 14 digits before the point, so the largest value is
            // 99999999999999.99.
            Property(m => m.mtv_valor)
                .HasPrecision(16, 2)
                .IsRequired();

            Property(m => m.mtv_observacao)
                .HasMaxLength(100);

            Property(m => m.mtv_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
