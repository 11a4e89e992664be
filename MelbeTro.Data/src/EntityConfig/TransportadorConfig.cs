/*
 * Maps Transportador to public.transportador. The transport type and active flag are required,
 * while the contact, observation and integration code are optional texts capped at 100, 500 and
 * 100 characters; the database generates trn_id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TransportadorConfig : EntityTypeConfiguration<Transportador>
    {
        public TransportadorConfig()
        {
            this.ToTable("transportador", "public");
            this.HasKey(t => t.trn_id);
            this.Property(t => t.trn_contato).HasMaxLength(100);
            this.Property(t => t.trn_tipotransporte).IsRequired();
            this.Property(t => t.trn_observacao).HasMaxLength(500);
            this.Property(t => t.trn_ativo).IsRequired();
            this.Property(t => t.codigo_integracao).HasMaxLength(100);
            this.Property(t => t.trn_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
