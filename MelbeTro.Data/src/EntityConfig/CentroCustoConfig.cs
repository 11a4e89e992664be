/*
 * Maps CentroCusto to the centrocusto table in the public schema, requiring loc_id, a description
 * and an active flag.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CentroCustoConfig : EntityTypeConfiguration<CentroCusto>
    {
        public CentroCustoConfig()
        {
            ToTable("centrocusto", "public");

            HasKey(c => c.ccc_id);

            Property(c => c.loc_id).IsRequired();
            // The description is NOT NULL and holds up to 100 characters.
            Property(c => c.ccc_descricao).IsRequired().HasMaxLength(100);
            Property(c => c.ccc_ativo).IsRequired();

            Property(c => c.ccc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
