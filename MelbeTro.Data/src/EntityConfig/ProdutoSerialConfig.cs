/*
 * Maps ProdutoSerial to produtoserial, requires pro_id, loc_id and a prs_numeroserial of up to 50
 * characters, and puts a unique index over the product and serial pair.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;
namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoSerialConfig:EntityTypeConfiguration<ProdutoSerial>
    {
        public ProdutoSerialConfig()
        {
            this.ToTable("produtoserial", "public");
            this.HasKey(p => p.prs_id);
            this.Property(p => p.pro_id).IsRequired();
            this.Property(p => p.loc_id).IsRequired();
            this.Property(p => p.prs_numeroserial).IsRequired().HasMaxLength(50);
            this.Property(p => p.prs_infoadicional).HasMaxLength(150);
            // Uniqueness applies to the pair: serial "A1" may appear under products 1 and 2, but
            // the database rejects a second "A1" for product 1.
            this.HasIndex(p => new { p.pro_id, p.prs_numeroserial }).IsUnique(); //campos indexados
            this.Property(b => b.prs_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
