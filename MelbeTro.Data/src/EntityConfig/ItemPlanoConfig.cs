/*
 * Maps ItemPlano to table itemplano in schema public, keyed by itp_id, with a required description
 * of at most 200 characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ItemPlanoConfig : EntityTypeConfiguration<ItemPlano>
    {
        public ItemPlanoConfig()
        {
            ToTable("itemplano", "public");
            HasKey(ip => ip.itp_id);

            Property(ip => ip.itp_descricao)
                .IsRequired()
                .HasMaxLength(200);
        }
    }
}
