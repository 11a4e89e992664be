/*
 * Maps ControleConsignacaoItem onto public.controleconsignacaoitem. Each item carries required
 * nfi_id, pro_id and cns_id values plus a movement type, with cns_id pointing to a
 * ControleConsignacao row.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ControleConsignacaoItemConfig : EntityTypeConfiguration<ControleConsignacaoItem>
    {
        public ControleConsignacaoItemConfig()
        {
            this.ToTable("controleconsignacaoitem", "public");

            this.HasKey(n => n.cni_id);

            this.Property(n => n.nfi_id).IsRequired();
            this.Property(n => n.pro_id).IsRequired();
            this.Property(n => n.cns_id).IsRequired();
            // Keeps three decimal places and up to 13 integer digits. Unlike the ids around it,
            // the quantity is not marked required.
            this.Property(n => n.cni_quantidade).HasPrecision(16, 3); ;
            this.Property(n => n.cni_tipomovimento).IsRequired();

            // The database generates cni_id.
            this.Property(c => c.cni_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
