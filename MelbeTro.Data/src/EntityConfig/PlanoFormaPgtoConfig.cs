/*
 * Entity Framework mapping for PlanoFormaPgto in table planoformapgto of schema public, keyed by
 * pfp_id, with pfp_numeromeses, pfp_descricao (up to 200 characters) and pfp_valor required.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class PlanoFormaPgtoConfig : EntityTypeConfiguration<PlanoFormaPgto>
    {
        public PlanoFormaPgtoConfig()
        {
            ToTable("planoformapgto", "public");
            // No DatabaseGeneratedOption is set, so EF's conventions decide how pfp_id is
            // generated.
            HasKey(pp => pp.pfp_id);
            Property(pp => pp.pfp_numeromeses).IsRequired();
            Property(pp => pp.pfp_descricao).HasMaxLength(200).IsRequired();
            Property(pp => pp.pfp_valor).IsRequired();
        }
    }
}
