/*
 * Maps TipoOperacao to public.tipooperacao, requiring its description (up to 100 characters), its
 * active flag and its entry/exit column.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TipoOperacaoConfig : EntityTypeConfiguration<TipoOperacao>
    {
        public TipoOperacaoConfig()
        {
            this.ToTable("tipooperacao", "public");
            // No generation option is set for this key, so Entity Framework conventions decide
            // whether the database generates it.
            this.HasKey(to => to.tip_id);

            this.Property(to => to.tip_descricao).IsRequired().HasMaxLength(100);
            this.Property(to => to.tip_ativo).IsRequired();
            this.Property(to => to.tip_entradasaida).IsRequired();
        }
    }
}
