/*
 * Maps GrupoServicoLc116 to public.gruposervicolc116. It sets a required description of up to 500
 * characters and a key the database does not generate.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class GrupoServicoLc116Config : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<GrupoServicoLc116>
    {
        
        public GrupoServicoLc116Config()
            : base()
        {
            
                            this.ToTable("gruposervicolc116", "public");
                            
                this.HasKey(g => g.gsv_id);
                            
                this.Property(g => g.gsv_descricao)
                                .IsRequired()
                                .HasMaxLength(500);
                        
                    // With DatabaseGeneratedOption.None the database does not create gsv_id. The
                    // application must set a unique value before insert, and EF sends that value
                    // as given.
                    this.Property(g => g.gsv_id)
                   .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

                    
        }
    }
}
