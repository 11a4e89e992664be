using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    /// <summary>
    /// Maps management accounts to contagerencial, scoped by the required emp_id.
    /// </summary>
    public class ContaGerencialConfig : EntityTypeConfiguration<ContaGerencial>
    {
        public ContaGerencialConfig()
        {
            ToTable("contagerencial", "public");

            HasKey(c => c.ctg_id);

            Property(c => c.emp_id)
                .IsRequired();

            Property(c => c.ctg_descricao)
                .IsRequired()
                .HasMaxLength(100);

            // The property name is mixed case but the column is forced to lower case; removing
            // HasColumnName would look for a column with a different name.
            Property(c => c.ctg_descricaoResumida)
                .HasColumnName("ctg_descricaoresumida")
                .HasMaxLength(15);

            Property(c => c.ctg_observacoes)
                .HasMaxLength(500);

            Property(c => c.ctg_ativo)
                .IsRequired();

            // Esta diretiva deve ser reservada para todas as  colunas tipo Autoincremento
            // para validar na gravação caso não seja inserido nenhum dado nesta coluna.
            Property(c => c.ctg_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }
    }
}
