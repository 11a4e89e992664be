/*
 * Maps GrupoMenu to public.grupomenu. It sets a required description of up to 100 characters and
 * an optional parent link through grm_pai.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class GrupoMenuConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<GrupoMenu>
    {
        
        public GrupoMenuConfig()
            : base()
        {
            
                            this.ToTable("grupomenu", "public");
                            
                this.HasKey(gm => gm.grm_id);
                            
                this.Property(gm => gm.grm_descricao)
                                .HasMaxLength(100)
                                .IsRequired();
                        
                            // grm_pai is the foreign key behind ItemPai and may be null.
                            // WithMany() leaves the parent side without a collection of children.
                            this.HasOptional(gm => gm.ItemPai)
                    .WithMany()
                    .HasForeignKey(i => i.grm_pai);
                    
        }
    }
}
