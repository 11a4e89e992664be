/*
 * Maps PixDevolucao to public.pixdevolucao with a database-generated pxd_id key and a required
 * pxd_status.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class PixDevolucaoConfig : EntityTypeConfiguration<PixDevolucao>
    {
        public PixDevolucaoConfig()
        {
            ToTable("pixdevolucao", "public");

            HasKey(c => c.pxd_id);

            Property(c => c.pxd_pixendtoendid)
                .HasMaxLength(35);

            Property(c => c.pxd_txiddevolucao)
                .HasMaxLength(35);

            // pxc_valor here uses the same (15, 2) precision as in PixCobranca, so values go up to
            // 9999999999999.99.
            Property(c => c.pxc_valor)
                .HasPrecision(15, 2);

            // pxd_status maps to a NOT NULL column, so a row cannot be saved without it.
            Property(c => c.pxd_status)
                .IsRequired();

            Property(c => c.pxd_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
