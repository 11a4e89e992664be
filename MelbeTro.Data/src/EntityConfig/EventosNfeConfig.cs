/*
 * Maps EventosNfe to table eventosnfe in schema public with a database-generated key. Each row
 * records one event tied to evt_chavenfe. Type, sequence, send date and processing date are
 * required, and the text and protocol columns are optional with length caps.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class EventosNfeConfig : EntityTypeConfiguration<EventosNfe>
    {
        public EventosNfeConfig()
        {
            ToTable("eventosnfe", "public");
            HasKey(e => e.evt_id);
            
            // Attaches an index annotation named IDX_ChaveNFe to this column and marks it
            // clustered. Because it is not unique, several events may carry the same key value.
            Property(e => e.evt_chavenfe)
                .IsRequired().HasMaxLength(50)
                .HasColumnAnnotation(
                    "IDX_ChaveNfe", 
                    new IndexAnnotation(new IndexAttribute("IDX_ChaveNFe")
                    {
                        IsUnique = false,
                        IsClustered = true
                    }));

            Property(e => e.evt_tipoevento).IsRequired();
            // The column name is set explicitly to the name the property already has.
            Property(e => e.evt_dataenvio).IsRequired().HasColumnName("evt_dataenvio");
            Property(e => e.evt_sequencia).IsRequired();
            Property(e => e.evt_texto).IsOptional().HasMaxLength(1000);
            Property(e => e.evt_dataprocessamento).IsRequired();
            Property(e => e.evt_protocolo).HasMaxLength(17);

            Property(e => e.evt_id)                
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }
    }
}
