/*
 * Maps TransportadorCampoAdicional to public.transportadorcampoadicional. Each row pairs the
 * cac_id and trn_id references with a required value text of up to 8000 characters, and the
 * database generates its key.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TransportadorCampoAdicionalConfig : EntityTypeConfiguration<TransportadorCampoAdicional>
    {
        public TransportadorCampoAdicionalConfig()
        {
            this.ToTable("transportadorcampoadicional", "public");
            this.HasKey(t => t.tca_id);

            this.Property(t => t.cac_id).IsRequired();
            this.Property(t => t.trn_id).IsRequired();
            this.Property(t => t.tca_valor).IsRequired().HasMaxLength(8000);

            this.Property(t => t.tca_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
