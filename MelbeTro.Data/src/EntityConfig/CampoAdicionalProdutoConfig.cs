/*
 * Maps CampoAdicionalProduto to the campoadicionalproduto table in the public schema, marking its
 * row, column, size, cac_id and HTML columns as NOT NULL.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CampoAdicionalProdutoConfig : EntityTypeConfiguration<CampoAdicionalProduto>
    {
        public CampoAdicionalProdutoConfig()
        {
            ToTable("campoadicionalproduto", "public");

            HasKey(c => c.cap_id);

            Property(c => c.cap_linha).IsRequired();
            Property(c => c.cac_id).IsRequired();
            Property(c => c.cap_coluna).IsRequired();
            Property(c => c.cap_tamanho).IsRequired();
            // The HTML content column is NOT NULL and holds at most 5000 characters.
            Property(c => c.cap_html).IsRequired().HasMaxLength(5000);

            // The database generates cap_id on insert, and Entity Framework reads the value back
            // after saving.
            Property(c => c.cap_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
