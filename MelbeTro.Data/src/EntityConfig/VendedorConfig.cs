/*
 * Maps sellers to the vendedor table with a generated key. It also maps a many-to-many link
 * between sellers and sales regions through the vendedor_regiao table.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class VendedorConfig : EntityTypeConfiguration<Vendedor>
    {
        public VendedorConfig()
        {
            //Table/Key
            ToTable("vendedor", "public");
            HasKey(v => v.ven_id);

            //Properties
            Property(v => v.ven_externo)
                .IsRequired();

            // This property has no modifiers, so whether it is required follows from its CLR type.
            // The same applies to ven_perccomissaoaprazo and ven_maximodesconto.
            Property(v => v.ven_perccomissaoavista);

            Property(v => v.ven_perccomissaoaprazo);

            Property(v => v.ven_consideradesconto)
                .IsRequired();

            Property(v => v.ven_maximodesconto);

            Property(v => v.ven_ativo)
                .IsRequired();

            // Limited to 100 characters instead of the 255-character default.
            Property(v => v.codigo_integracao)
                .HasMaxLength(100);

            //Conventions
            Property(v => v.ven_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            //Relation 1:m
            this.HasMany(v => v.RegioesVendas)
                .WithMany(r => r.Vendedores)
                 .Map(vr =>
                 {
                     // Each row of vendedor_regiao pairs one ven_id with one reg_id. A seller can
                     // have many regions, and a region many sellers.
                     vr.MapLeftKey("ven_id");
                     vr.MapRightKey("reg_id");
                     vr.ToTable("vendedor_regiao", "public");
                 });
        }
    }
}
