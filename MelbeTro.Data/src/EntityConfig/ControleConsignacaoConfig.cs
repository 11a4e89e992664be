/*
 * Maps ControleConsignacao onto public.controleconsignacao: a database-generated cns_id, plus a
 * required ntf_id and cns_status.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ControleConsignacaoConfig : EntityTypeConfiguration<ControleConsignacao>
    {
        public ControleConsignacaoConfig()
        {
            this.ToTable("controleconsignacao", "public");

            this.HasKey(n => n.cns_id);

            // ntf_id must always be present, so a row cannot be saved without it.
            this.Property(n => n.ntf_id).IsRequired();
            this.Property(n => n.cns_status).IsRequired();


            this.Property(c => c.cns_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
