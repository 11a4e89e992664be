/*
 * Maps CstIcms onto public.csticms, keyed by a text code of up to five characters, with a required
 * description of up to 100.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class CstIcmsConfig : EntityTypeConfiguration<CstIcms>
    {
        public CstIcmsConfig()
        {
            ToTable("csticms", "public");

            HasKey(c => c.cst_id);

            // String key with no identity option; the caller supplies cst_id.
            Property(c => c.cst_id)
                .HasMaxLength(5);

            Property(c => c.cst_descricao)
                .IsRequired()
                .HasMaxLength(100);
        }
    }
}
