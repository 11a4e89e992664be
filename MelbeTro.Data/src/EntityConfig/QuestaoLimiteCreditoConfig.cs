/*
 * Maps QuestaoLimiteCredito to questaolimitecredito and gives each question a collection of
 * RespostasLimiteCredito, which must point back to it through a non-null qlc_id; deleting a
 * question also deletes its answers.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class QuestaoLimiteCreditoConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<QuestaoLimiteCredito>
    {
        public QuestaoLimiteCreditoConfig()
        {
            this.ToTable("questaolimitecredito", "public");

            this.HasKey(a => a.qlc_id);

            // Campos
            this.Property(a => a.emp_id).IsRequired();
            // emp_id, qlc_questao, qlc_ordem and qlc_tiporesposta are all required, so saving a
            // question with a null in any of them fails.
            this.Property(a => a.qlc_questao).IsRequired();
            this.Property(a => a.qlc_ordem).IsRequired();
            this.Property(a => a.qlc_tiporesposta).IsRequired();

            //Identity
            this.Property(a => a.qlc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // Relacionamento de chave estrangeira
            this.HasMany(q => q.RespostasLimiteCredito)
                .WithRequired()
                .HasForeignKey(x => x.qlc_id)
                .WillCascadeOnDelete();
        }
    }
}
