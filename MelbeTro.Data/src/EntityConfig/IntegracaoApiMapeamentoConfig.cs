/*
 * Maps IntegracaoApiMapeamento to public.integracaoapimapeamento, requiring int_id,
 * iam_tipoentidade and iam_idexterno and letting each combination of the three appear in only one
 * row.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class IntegracaoApiMapeamentoConfig : EntityTypeConfiguration<IntegracaoApiMapeamento>
    {
        public IntegracaoApiMapeamentoConfig()
        {
            ToTable("integracaoapimapeamento", "public");
            HasKey(a => a.iam_id);
            HasKey(i => i.iam_id);

            Property(i => i.int_id).IsRequired();
            Property(i => i.iam_tipoentidade).IsRequired();
            Property(i => i.iam_idexterno).IsRequired().HasMaxLength(100);
            Property(i => i.iam_hashultimoenvio).HasMaxLength(200);

            // The unique index rejects a second row with the same int_id, iam_tipoentidade and
            // iam_idexterno; for example, two rows sharing all three values cannot both be saved.
            HasIndex(i => new {
                i.int_id,
                i.iam_tipoentidade,
                i.iam_idexterno
            }).IsUnique();

            Property(a => a.iam_id)
                        .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
