/*
 * Maps EventosCte to table eventoscte in schema public, keyed by a database-generated evc_id. It
 * marks the event type, both dates and the sequence required, and limits the optional text and
 * protocol strings.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class EventosCteConfig : EntityTypeConfiguration<EventosCte>
    {
        public EventosCteConfig()
        {
            //**********************************
            //Configurações para a entidade EventosCte
            //**********************************
            this.ToTable("eventoscte", "public");
            this.HasKey(e => e.evc_id);

            // evc_tipoevento, evc_dataenvio, evc_sequencia and evc_dataprocessamento are each
            // marked required, making their columns NOT NULL.
            this.Property(e => e.evc_tipoevento)
                .IsRequired();

            this.Property(e => e.evc_dataenvio)
                .IsRequired();

            this.Property(e => e.evc_sequencia)
                .IsRequired();

            // IsOptional keeps evc_texto nullable while still limiting it to 255 characters.
            // evc_protocolo below is likewise nullable, capped at 17.
            this.Property(e => e.evc_texto)
                .IsOptional()
                .HasMaxLength(255);

            this.Property(e => e.evc_dataprocessamento)
                .IsRequired();

            this.Property(e => e.evc_protocolo)
                .HasMaxLength(17);

            this.Property(e => e.evc_id)
                .HasDatabaseGeneratedOption(
                    DatabaseGeneratedOption.Identity);

        }
    }
}
