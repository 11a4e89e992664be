/*
 * Maps the FaixaSimplesNacional entity to the table faixasimplesnacional in the public schema
 * using the Entity Framework 6 fluent API. Each call in the constructor adds one rule: the key,
 * the precision and NOT NULL setting of three columns, and that the key is generated by the
 * database.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class FaixaSimplesNacionalConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<FaixaSimplesNacional>
    {
        
        public FaixaSimplesNacionalConfig()
            : base()
        {
            
                            this.ToTable("faixasimplesnacional", "public");
                            
                this.HasKey(f => f.fsn_id);
                            
                // Precision 18 with scale 2 allows 16 digits before the decimal point and 2 after
                // it. IsRequired makes the column NOT NULL.
                this.Property(f => f.fsn_faturamentoinicial)
                                .HasPrecision(18, 2)
                                .IsRequired();
                        
                            this.Property(f => f.fsn_faturamentofinal)
                                .HasPrecision(18, 2)
                                .IsRequired();
                        
                            // Precision 5 with scale 2 caps the value at 999.99, so 12.5 is stored
                            // as 12.50.
                            this.Property(f => f.fsn_percaliquota)
                                .HasPrecision(5, 2)
                                .IsRequired();
                        
                            this.Property(f => f.fsn_tipoempresa)
                                .IsRequired();
                        
                    // Identity means the database creates fsn_id on insert and EF reads it back
                    // after saving, so a value set beforehand is not sent.
                    this.Property(f => f.fsn_id)
                   .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

                    
        }
    }
}
