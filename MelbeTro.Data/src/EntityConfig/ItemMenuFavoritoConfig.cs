/*
 * Maps ItemMenuFavorito onto public.itemmenufavorito. A row is identified only by its three
 * required ids, with no generated key.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ItemMenuFavoritoConfig : EntityTypeConfiguration<ItemMenuFavorito>
    {
        public ItemMenuFavoritoConfig()
        {
            ToTable("itemmenufavorito", "public");

            // Composite key, so there is one row per (usu_id, emp_id, itm_id) and the same triple
            // cannot be stored twice. The order given here sets the key's column order.
            HasKey(im => new { im.usu_id, im.emp_id, im.itm_id });

            Property(im => im.usu_id)
                .IsRequired();

            Property(im => im.emp_id)
                .IsRequired();

            Property(im => im.itm_id)
                .IsRequired();
        }
    }
}
