/*
 * Maps card acquirers to public.adquirentecartao using Entity Framework 6 fluent configuration:
 * adq_id is the key, and a name of up to 200 characters and an active flag are required.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class AdquirenteCartaoConfig : EntityTypeConfiguration<AdquirenteCartao>
    {
        public AdquirenteCartaoConfig()
        {
            ToTable("adquirentecartao", "public");
            HasKey(a => a.adq_id);
            Property(a => a.adq_nome).HasMaxLength(200).IsRequired();
            Property(a => a.adq_ativo).IsRequired();
            // No IsRequired is set here, so the column may be null.
            Property(a => a.adq_cnpj).HasMaxLength(14);
        }
    }
}
