/*
 * Maps ComponentesPagtoMdfe onto public.componentespagtomdfe. Each row is one component with a
 * required type, a required money-style value and an optional description of up to 60 characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ComponentesPagtoMdfeConfig : EntityTypeConfiguration<ComponentesPagtoMdfe>
    {
        /// <summary>
        /// Classe com dados de configuração da tabela componentespagtomdfe
        /// </summary>
        public ComponentesPagtoMdfeConfig()
        {
            this.ToTable("componentespagtomdfe", "public");

            this.HasKey(ip => ip.cmp_id);
            
            this.Property(ip => ip.cmp_tpcomponente).IsRequired();
            // Precision 15 with scale 2 keeps two decimal places and up to 13 integer digits, so
            // 1234.567 cannot be stored exactly.
            this.Property(ip => ip.cmp_valor).HasPrecision(15, 2).IsRequired();
            this.Property(ip => ip.cmp_descricao).HasMaxLength(60);

            // The database assigns cmp_id on insert.
            this.Property(h => h.cmp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
