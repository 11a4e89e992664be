/*
 * Maps ProdutoLote to produtolote with a prl_id key that the database generates; prl_numerolote,
 * prl_infoadicional and prl_datavencimento get no required rule.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;


namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoLoteConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<ProdutoLote>
    {
        public ProdutoLoteConfig()
        {
            this.ToTable("produtolote", "public");
            this.HasKey(p => p.prl_id);
            // No rule is set for pro_id, so its nullability follows its CLR type and no
            // relationship is configured here.
            this.Property(p => p.pro_id);
            this.Property(p => p.prl_numerolote).HasMaxLength(20);
            this.Property(p => p.prl_infoadicional).HasMaxLength(150);
            this.Property(p => p.prl_datavencimento);
            //Identity 
            this.Property(p => p.prl_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
