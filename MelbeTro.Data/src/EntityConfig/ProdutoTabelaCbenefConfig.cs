/*
 * Maps ProdutoTabelaCbenef to public.produtotabelacbenef with a database-generated pcb_id key.
 * Each row requires pro_id, cbf_id and a pcb_uflocal of at most two characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoTabelaCbenefConfig : EntityTypeConfiguration<ProdutoTabelaCbenef>
    {
        public ProdutoTabelaCbenefConfig()
        {
            ToTable("produtotabelacbenef","public");

            HasKey(i => i.pcb_id);

            Property(i => i.pro_id).IsRequired();
            Property(i => i.cbf_id).IsRequired();
            Property(i => i.pcb_uflocal).IsRequired().HasMaxLength(2);

            // Identity means the database assigns pcb_id on insert, and EF reads the value back
            // into the entity.
            Property(i => i.pcb_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
