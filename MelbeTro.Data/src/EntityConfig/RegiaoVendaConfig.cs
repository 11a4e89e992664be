/*
 * Maps the RegiaoVenda entity to table public.regiaovenda with an identity key, a required name of
 * at most 50 characters and an optional integration code. It links regions and cities many-to-many
 * through a join table, so neither entity's own table stores the other's key.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class RegiaoVendaConfig : EntityTypeConfiguration<RegiaoVenda>
    {
        public RegiaoVendaConfig()
        {
            ToTable("regiaovenda", "public");

            HasKey(r => r.reg_id);

            Property(r => r.reg_nome).IsRequired().HasMaxLength(50);
            Property(r => r.reg_ativo).IsRequired();
            Property(r => r.codigo_integracao).HasMaxLength(100);
            Property(r => r.reg_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            HasMany(r => r.Cidades)
            .WithMany(c => c.RegioesVendas)
            .Map(ul =>
            {
                // Each join row pairs one region with one city; the left key holds this entity's
                // reg_id and the right key holds the city's cid_id.
                ul.MapLeftKey("reg_id");
                ul.MapRightKey("cid_id");
                ul.ToTable("regiao_cidade", "public");
            });
        }
    }
}
