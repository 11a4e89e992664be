/*
 * Maps cheque occurrences to public.ocorrenciacheque, keyed by a generated och_id, with required
 * cheque, loc_id and date.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OcorrenciaChequeConfig : EntityTypeConfiguration<OcorrenciaCheque>
    {
        public OcorrenciaChequeConfig()
        {
            ToTable("ocorrenciacheque", "public");
            HasKey(o => o.och_id);

            Property(o => o.chq_id).IsRequired();
            // cmc_id and usu_id may be null, so an occurrence can be recorded without them; the
            // observation is limited to 200 characters.
            Property(o => o.cmc_id).IsOptional();
            Property(o => o.usu_id).IsOptional();
            Property(o => o.loc_id).IsRequired();
            Property(o => o.och_data).IsRequired();

            Property(o => o.och_observacao).HasMaxLength(200);

            Property(o => o.och_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
