/*
 * Maps CategoriaContaGerencial to the categoriacontagerencial table in the public schema,
 * requiring emp_id, the description, the revenue/expense flag and the active flag.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CategoriaContaGerencialConfig : EntityTypeConfiguration<CategoriaContaGerencial>
    {
        public CategoriaContaGerencialConfig()
        {
            ToTable("categoriacontagerencial", "public");

            HasKey(c => c.ctc_id);

            Property(c => c.emp_id).IsRequired();
            // The description is NOT NULL and holds up to 200 characters.
            Property(c => c.ctc_descricao).IsRequired().HasMaxLength(200);
            // ctc_observacoes is optional and may hold up to 500 characters.
            Property(c => c.ctc_observacoes).HasMaxLength(500);
            Property(c => c.ctc_receitadespesa).IsRequired();
            Property(c => c.ctc_ativa).IsRequired();

            Property(c => c.ctc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
