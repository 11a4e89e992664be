/*
 * Maps CstIpiNcm onto public.cstipincm, keyed by a text code of up to five characters, with a
 * required description of up to 100.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class CstIpiNcmConfig : EntityTypeConfiguration<CstIpiNcm>
    {
        public CstIpiNcmConfig()
        {
            ToTable("cstipincm", "public");

            HasKey(c => c.cip_id);

            // String key with no identity option; the caller supplies cip_id.
            Property(c => c.cip_id)
                .HasMaxLength(5);

            Property(c => c.cip_descricao)
                .IsRequired()
                .HasMaxLength(100);
        }
    }
}
