/*
 * Maps Logradouro to public.logradouro, keyed by log_id, with log_logradouro as a NOT NULL text
 * column of at most 200 characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class LogradouroConfig : EntityTypeConfiguration<Logradouro>
    {
        public LogradouroConfig()
        {
            ToTable("logradouro", "public");
            HasKey(l => l.log_id);

            Property(l => l.log_logradouro)
                .IsRequired()
                .HasMaxLength(200);
        }
    }
}
