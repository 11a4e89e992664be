/*
 * Maps ParametroOperacao to the parametrooperacao table in the public schema, keyed on pop_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ParametroOperacaoConfig : EntityTypeConfiguration<ParametroOperacao>
    {
        public ParametroOperacaoConfig()
        {
            ToTable("parametrooperacao", "public");
            HasKey(p => p.pop_id);

            // pop_id is a string key of up to 10 characters with no generation option, so the
            // caller must set it before inserting.
            Property(p => p.pop_id).HasMaxLength(10);

            Property(p => p.pop_descricao).IsRequired().HasMaxLength(100);
            Property(p => p.pop_textoexplicativo).HasMaxLength(1000);
            Property(p => p.pop_tipocampo).IsRequired();
        }
    }
}
