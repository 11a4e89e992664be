/*
 * Entity Framework mapping for Plano in table plano of schema public, keyed by pla_id, with every
 * column required except pla_recursos and pla_diferenciais, and the three long text fields stored
 * as unbounded text columns.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class PlanoConfig : EntityTypeConfiguration<Plano>
    {
        public PlanoConfig()
        {
            ToTable("plano", "public");
            // No DatabaseGeneratedOption is set, so EF's key conventions decide how pla_id is
            // generated.
            HasKey(p => p.pla_id);
            Property(p => p.pla_nome).IsRequired().HasMaxLength(30);
            Property(p => p.pla_descricao).IsRequired().HasMaxLength(200);
            // Precision 15 with scale 2 holds values up to 9,999,999,999,999.99.
            Property(p => p.pla_valor).IsRequired().HasPrecision(15, 2);
            Property(p => p.pla_numeropdvs).IsRequired();
            Property(p => p.pla_matrizfilial).IsRequired();
            Property(p => p.pla_ativo).IsRequired();
            // The text column type has no length limit, unlike the HasMaxLength columns above.
            Property(p => p.pla_textocontrato).IsRequired().HasColumnType("text");
            Property(p => p.pla_recursos).HasColumnType("text");
            Property(p => p.pla_diferenciais).HasColumnType("text");
            

        }
    }
}
