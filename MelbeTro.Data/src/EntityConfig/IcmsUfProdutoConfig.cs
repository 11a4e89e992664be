/*
 * Maps IcmsUfProduto to table icmsufproduto in schema public, keyed by the database-generated
 * identity iup_id. The pro_id and icm_id columns are required, and iup_uf is required with at most
 * two characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class IcmsUfProdutoConfig : EntityTypeConfiguration<IcmsUfProduto>
    {
        public IcmsUfProdutoConfig()
        {
            ToTable("icmsufproduto", "public");
            HasKey(i => i.iup_id);

            Property(i => i.pro_id).IsRequired();
            Property(i => i.icm_id).IsRequired();
            Property(i => i.iup_uf).IsRequired().HasMaxLength(2);
            Property(i => i.iup_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
