/*
 * Maps quotes to public.orcamento, keyed by a generated orc_id, with required inclusion and
 * validity dates and length-limited text fields.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OrcamentoConfig : EntityTypeConfiguration<Orcamento>
    {
        public OrcamentoConfig()
        {
            ToTable("orcamento", "public");
            HasKey(o => o.orc_id);

            Property(o => o.orc_datainclusao).IsRequired();
            Property(o => o.orc_datavalidade).IsRequired();

            Property(o => o.orc_observacao)
                .HasMaxLength(300);

            Property(o => o.orc_responsavelorcamento)
                .HasMaxLength(50);

            Property(o => o.orc_numero)
                .HasMaxLength(20);

            // Freight, discount and other values use precision 15 and scale 3, which leaves 12
            // integer digits, so the maximum is 999999999999.999.
            Property(o => o.orc_valorfrete).HasPrecision(15, 3);
            Property(o => o.orc_valordesconto).HasPrecision(15, 3);
            Property(o => o.orc_valoroutros).HasPrecision(15, 3);

            Property(o => o.orc_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
