/*
 * Maps OrcamentoItem to the orcamentoitem table in the public schema, keyed on a
 * database-generated oit_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OrcamentoItemConfig : EntityTypeConfiguration<OrcamentoItem>
    {
        public OrcamentoItemConfig()
        {
            ToTable("orcamentoitem", "public");
            HasKey(o => o.oit_id);

            // Scale 3 leaves 12 integer digits for the quantity, so the largest value is
            // 999999999999.999. The unit value, at scale 6, keeps only 9 integer digits.
            Property(o => o.oit_qtde).IsRequired().HasPrecision(15, 3);
            Property(o => o.oit_valorunitario).IsRequired().HasPrecision(15, 6);
            Property(o => o.oit_observacao).HasMaxLength(300);

            Property(o => o.oit_desconto).HasPrecision(15, 3);

            Property(o => o.oit_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
