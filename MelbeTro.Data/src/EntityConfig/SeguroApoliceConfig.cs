/*
 * Maps SeguroApolice to seguroapolice. Each row has a generated apl_id, a required sgr_id, a
 * required apl_numero of up to 20 characters, and required apl_padrao and apl_ativo columns.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class SeguroApoliceConfig : EntityTypeConfiguration<SeguroApolice>
    {
        public SeguroApoliceConfig()
        {
            this.ToTable("seguroapolice", "public");

            this.HasKey(n => n.apl_id);

            this.Property(n => n.sgr_id).IsRequired();
            this.Property(n => n.apl_numero).IsRequired().HasMaxLength(20);
            this.Property(n => n.apl_padrao).IsRequired();
            this.Property(n => n.apl_ativo).IsRequired();

            this.Property(e => e.apl_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
