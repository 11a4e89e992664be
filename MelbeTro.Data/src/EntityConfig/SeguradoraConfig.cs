/*
 * Maps Seguradora to seguradora with a generated sgr_id and with emp_id, sgr_cnpj, sgr_razaosocial
 * and sgr_ativo required.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class SeguradoraConfig : EntityTypeConfiguration<Seguradora>
    {
        public SeguradoraConfig()
        {
            this.ToTable("seguradora", "public");

            this.HasKey(n => n.sgr_id);

            this.Property(n => n.emp_id).IsRequired();
            // sgr_cnpj allows at most 14 characters and sgr_razaosocial at most 60, and neither
            // accepts null.
            this.Property(n => n.sgr_cnpj).IsRequired().HasMaxLength(14);
            this.Property(n => n.sgr_razaosocial).IsRequired().HasMaxLength(60);
            this.Property(n => n.sgr_ativo).IsRequired();

            this.Property(e => e.sgr_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
