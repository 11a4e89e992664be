/*
 * Maps MotivoRetorno to public.motivoretorno with a database-generated mvr_id, and caps ban_id,
 * mvr_codigo and mvr_descricao at 5, 3 and 50 characters.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class MotivoRetornoConfig : EntityTypeConfiguration<MotivoRetorno>
    {
        public MotivoRetornoConfig()
        {
            ToTable("motivoretorno", "public");

            HasKey(m => m.mvr_id);

            // None of these text columns is marked required, so each of them is nullable.
            Property(m => m.ban_id)
                    .HasMaxLength(5);

            Property(m => m.mvr_codigo)
                .HasMaxLength(3);

            Property(m => m.mvr_descricao)
                .HasMaxLength(50);

            Property(m => m.mvr_id)
                    .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
