/*
 * Maps ExcecaoTributaria to table excessaotributaria in schema public, with a database-generated
 * key and required location, type, destination state and tax codes. It links the exception
 * many-to-many to fiscal operations, products and clients through three join tables. Each join
 * table has one column for the exception and one for the other side. On save, EF inserts or
 * deletes join rows as items are added to or removed from the navigation collections.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ExcecaoTributariaConfig : EntityTypeConfiguration<ExcecaoTributaria>
    {
        public ExcecaoTributariaConfig()
        {
            ToTable("excessaotributaria", "public");
            HasKey(e => e.ext_id);

            Property(e => e.loc_id)
                .IsRequired();

            Property(e => e.ext_tipo)
                .IsRequired();

            Property(e => e.ext_ufdestino)
                .IsRequired().HasMaxLength(2);

            Property(e => e.cst_id)
                .IsRequired().HasMaxLength(5);

            Property(e => e.cso_id)
                .IsRequired().HasMaxLength(10);

            Property(e => e.ext_percReducaoBC)
              .IsOptional();

            Property(e => e.ext_aliquotaicms)
              .IsOptional();

            Property(c => c.ext_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // MapLeftKey names the join column that holds this entity's id and MapRightKey the
            // column for the other side. Here exo_id holds ext_id values and ope_id holds
            // operation ids; swapping the two would point each id at the wrong table.
            HasMany(e => e.OperacoesFiscais)
                .WithMany(o => o.ExcecoesTributarias)
                .Map(eo =>
                {
                    eo.MapLeftKey("exo_id");
                    eo.MapRightKey("ope_id");
                    eo.ToTable("excecaotributariaoperacao", "public");
                });

            HasMany(e => e.Produtos)
                .WithMany(p => p.ExcecoesTributarias)
                .Map(ep =>
                {
                    ep.MapLeftKey("exp_id");
                    ep.MapRightKey("pro_id");
                    ep.ToTable("excecaotributariaproduto", "public");
                });

            HasMany(e => e.Clientes)
                .WithMany(c => c.ExcecoesTributarias)
                .Map(ec =>
                {
                    ec.MapLeftKey("exc_id");
                    ec.MapRightKey("cli_id");
                    ec.ToTable("excecaotributariacliente", "public");
                });
            
        }
    }
}
