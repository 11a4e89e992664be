/*
 * Maps pick-up data to public.notafiscalretirada, with at most one row per NotaFiscal sharing its
 * ntf_id key.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NotaFiscalRetiradaConfig : EntityTypeConfiguration<NotaFiscalRetirada>
    {
        public NotaFiscalRetiradaConfig()
        {
            ToTable("notafiscalretirada", "public");
            HasKey(n => n.ntf_id);

            Property(n => n.loc_id).IsRequired();

            // ntf_id is both the key and the foreign key to NotaFiscal. Since cascade is off, the
            // pick-up row must be deleted before its NotaFiscal. The key is therefore not
            // generated.
            HasRequired(n => n.NotaFiscal)
            .WithOptional()
            .WillCascadeOnDelete(false);

            Property(n => n.ntf_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
