/*
 * Maps EventosNfcom to the eventosnfcom table and indexes events by evn_chavenfcom, so all events
 * for one key can be looked up together. The event type, send date, sequence and processing date
 * are required, while the text and protocol may be null.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class EventosNfcomConfig : EntityTypeConfiguration<EventosNfcom>
    {
        public EventosNfcomConfig()
            : base()
        {
            ToTable("eventosnfcom", "public");

            HasKey(e => e.evn_id);

            // The IDX_ChaveNfcom index is non-unique, so several events can share one key, and it
            // is flagged as clustered.
            Property(e => e.evn_chavenfcom)
                .IsRequired()
                .HasMaxLength(50)
                .HasColumnAnnotation("IDX_ChaveNfcom",
                    new IndexAnnotation(new IndexAttribute("IDX_ChaveNfcom") { IsUnique = false, IsClustered = true }));

            Property(e => e.evn_tipoevento)
                .IsRequired();

            // The property keeps its evn_ prefix but is stored in the column evt_dataenvio, and
            // raw SQL must use that column name.
            Property(e => e.evn_dataenvio)
                .IsRequired()
                .HasColumnName("evt_dataenvio");

            Property(e => e.evn_sequencia)
                .IsRequired();

            Property(e => e.evn_texto)
                .IsOptional()
                .HasMaxLength(1000);

            Property(e => e.evn_dataprocessamento)
                .IsRequired();

            Property(e => e.evn_protocolo)
                .HasMaxLength(17);

            //AUTO-INCREMENT
            Property(e => e.evn_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
