/*
 * Maps the Compromisso entity onto the public.compromisso table for Entity Framework 6. Start,
 * end, description and place become NOT NULL columns, and the database numbers each row's key.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class CompromissoConfig : EntityTypeConfiguration<Compromisso>
    {
        public CompromissoConfig()
        {
            ToTable("compromisso", "public");

            HasKey(c => c.cms_id);

            Property(c => c.cms_inicio)
                .IsRequired();

            Property(c => c.cms_fim)
                .IsRequired();

            // Description column holds up to 800 characters; place below holds up to 250.
            Property(c => c.cms_descricao)
                .IsRequired()
                .HasMaxLength(800);

            Property(c => c.cms_local)
                .IsRequired()
                .HasMaxLength(250);

            // Identity means the database assigns cms_id on insert, and EF reads that value back
            // into the entity after SaveChanges.
            Property(c => c.cms_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }
    }
}
