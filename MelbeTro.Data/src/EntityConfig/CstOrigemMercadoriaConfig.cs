/*
 * Maps the CstOrigemMercadoria entity to table cstorigemmercadoria in schema public. Its key is a
 * string code of at most five characters, and it has a required description of up to 200
 * characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CstOrigemMercadoriaConfig : EntityTypeConfiguration<CstOrigemMercadoria>
    {
        public CstOrigemMercadoriaConfig()
        {
            ToTable("cstorigemmercadoria", "public");
            HasKey(c => c.orm_id);

            Property(c => c.orm_id).HasMaxLength(5);
            Property(c => c.orm_descricao).IsRequired().HasMaxLength(200);            
        }
    }
}
