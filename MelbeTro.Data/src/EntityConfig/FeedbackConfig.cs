/*
 * Maps Feedback to the table feedback in the public schema with fee_id as its key. Every other
 * property follows Entity Framework conventions.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class FeedbackConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Feedback>
    {
        
        public FeedbackConfig()
            : base()
        {
            
                            this.ToTable("feedback", "public");
                            
                this.HasKey(a => a.fee_id);
                            
                    // fee_id is filled in by the database on insert, not by the application.
                    this.Property(a => a.fee_id)
                   .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

                    
        }
    }
}
