/*
 * Maps ItemMenu to table itemmenu in schema public, keyed by itm_id. A description of up to 100
 * characters and a route of up to 500 characters are both required.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ItemMenuConfig : EntityTypeConfiguration<ItemMenu>
    {
        public ItemMenuConfig()
        {
            ToTable("itemmenu", "public");
            HasKey(im => im.itm_id);

            Property(im => im.itm_descricao)
                .HasMaxLength(100)
                .IsRequired();

            Property(im => im.itm_rota)
                .HasMaxLength(500)
                .IsRequired();
        }
    }
}
