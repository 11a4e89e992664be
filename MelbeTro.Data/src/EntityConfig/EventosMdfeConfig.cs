/*
 * Maps MDF-e events to public.eventosmdfe, keyed by a database-generated evm_id. Type, send date,
 * sequence and processing date are required, while the text and protocol are optional.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class EventosMdfeConfig : EntityTypeConfiguration<EventosMdfe>
    {
        public EventosMdfeConfig()
        {
            ToTable("eventosmdfe", "public");
            HasKey(e => e.evm_id);
            Property(e => e.evm_tipoevento).IsRequired();
            Property(e => e.evm_dataenvio).IsRequired();
            Property(e => e.evm_sequencia).IsRequired();
            // IsOptional keeps evm_texto nullable, so an event can be saved with no text. Text
            // that is saved is capped at 255 characters.
            Property(e => e.evm_texto).IsOptional()
                .HasMaxLength(255);
            Property(e => e.evm_dataprocessamento).IsRequired();
            // evm_protocolo is not marked required, so it may stay null.
            Property(e => e.evm_protocolo).HasMaxLength(17);
            Property(e => e.evm_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
