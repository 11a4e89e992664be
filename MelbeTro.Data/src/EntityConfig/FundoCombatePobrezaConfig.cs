/*
 * Maps FundoCombatePobreza to public.fundocombatepobreza. The class has no access modifier, so it
 * is internal and visible only inside this assembly.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    class FundoCombatePobrezaConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<FundoCombatePobreza>
    {
        
        public FundoCombatePobrezaConfig()
            : base()
        {
            
                            this.ToTable("fundocombatepobreza", "public");
                            
                // fcp_uf is the key and a string of at most 2 characters, so each code can appear
                // in only one row. No database generation is set for it.
                this.HasKey(f => f.fcp_uf);
                            
                this.Property(f => f.fcp_uf)
                                .HasMaxLength(2);
                        
                            // Precision 5 with scale 2 holds values up to 999.99.
                            this.Property(f => f.fcp_aliquota)
                                .HasPrecision(5, 2)
                                .IsRequired();
                        
                    
        }
    }
}
