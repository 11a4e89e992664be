/*
 * Maps Funcionario to public.funcionario with a required fun_ativo column. Each row may point to a
 * Supervisor through the fun_supervisor column.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class FuncionarioConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Funcionario>
    {
        
        public FuncionarioConfig()
            : base()
        {
            
                            this.ToTable("funcionario", "public");
                            
                this.HasKey(f => f.fun_id);
                            
                this.Property(f => f.fun_ativo)
                                .IsRequired();
                        
                            // fun_supervisor is the foreign key behind Supervisor and may be null.
                            // WithMany() without a lambda leaves the other end without a
                            // collection that leads back to the supervised rows.
                            this.HasOptional(f => f.Supervisor)
                    .WithMany()
                    .HasForeignKey(i => i.fun_supervisor);
                    this.Property(f => f.fun_id)
                   .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

                    
        }
    }
}
