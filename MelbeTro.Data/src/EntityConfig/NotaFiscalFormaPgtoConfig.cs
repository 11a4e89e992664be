/*
 * Maps payment-method lines to public.notafiscalformapgto, keyed by a database-generated nfp_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NotaFiscalFormaPgtoConfig : EntityTypeConfiguration<NotaFiscalFormaPgto>
    {
        public NotaFiscalFormaPgtoConfig()
        {
            ToTable("notafiscalformapgto", "public");
            HasKey(n => n.nfp_id);

            // Because ntf_id is optional, a payment line can be stored without a NotaFiscal.
            // cpg_id and the change value may also be null, while fpg_id and nfp_valor are
            // mandatory.
            Property(n => n.ntf_id).IsOptional();
            Property(n => n.fpg_id).IsRequired();
            Property(n => n.cpg_id).IsOptional();
            Property(n => n.nfp_valor).IsRequired();
            Property(n => n.nfp_valortroco).IsOptional();

            Property(n => n.nfp_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
