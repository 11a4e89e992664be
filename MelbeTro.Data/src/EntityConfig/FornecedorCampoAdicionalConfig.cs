/*
 * Maps FornecedorCampoAdicional to public.fornecedorcampoadicional, a row that ties a required
 * cac_id and a required for_id to an optional text value. The key is generated by the database.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class FornecedorCampoAdicionalConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<FornecedorCampoAdicional>
    {
        
        public FornecedorCampoAdicionalConfig()
            : base()
        {
            
                            this.ToTable("fornecedorcampoadicional", "public");
                            
                this.HasKey(c => c.fca_id);
                            
                this.Property(c => c.cac_id)
                                .IsRequired();
                        
                            this.Property(c => c.for_id)
                                .IsRequired();
                        
                            // fca_valor is not marked required, so it may be null, and it is
                            // limited to 8000 characters.
                            this.Property(c => c.fca_valor)
                                .HasMaxLength(8000);
                        
                    // fca_id is created by the database on insert.
                    this.Property(c => c.fca_id)
                   .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

                    
        }
    }
}
