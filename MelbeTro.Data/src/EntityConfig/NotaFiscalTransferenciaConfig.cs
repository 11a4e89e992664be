/*
 * Maps transfer rows to public.notafiscaltransferencia, keyed by ntf_id, with required loc_id and
 * status.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NotaFiscalTransferenciaConfig : EntityTypeConfiguration<NotaFiscalTransferencia>
    {
        public NotaFiscalTransferenciaConfig()
        {
            ToTable("notafiscaltransferencia", "public");
            HasKey(n => n.ntf_id);

            Property(n => n.loc_id).IsRequired();
            Property(n => n.nft_status).IsRequired();

            // The key is not generated, so callers must supply ntf_id; this configuration defines
            // no relationship to NotaFiscal.
            Property(n => n.ntf_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
