/*
 * Maps Hotel to the public.hotel table, keyed by hot_id, with hot_ativo required.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
    
namespace MelbeTro.Data.EntityConfig
{
    public class HotelConfig : EntityTypeConfiguration<Hotel>
    {
        public HotelConfig()
        {
            ToTable("hotel","public");

            HasKey(h => h.hot_id);

            Property(h => h.hot_ativo).IsRequired();
        }
    }
}
