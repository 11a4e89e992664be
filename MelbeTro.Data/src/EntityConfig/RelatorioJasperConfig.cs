/*
 * Maps the RelatorioJasper entity to public.relatoriojasper with an identity key, a required
 * grj_id and system value, and three text columns capped at 100, 500 and 100 characters.
 */
namespace MelbeTro.Data.EntityConfig
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using MelbeTro.Domain.Entities;

    public class RelatorioJasperConfig : EntityTypeConfiguration<RelatorioJasper>
    {
        public RelatorioJasperConfig()
        {
            ToTable("relatoriojasper", "public");

            HasKey(r => r.rel_id);

            Property(r => r.grj_id).IsRequired();
            Property(r => r.rel_nome).IsRequired().HasMaxLength(100);
            Property(r => r.rel_descricao).HasMaxLength(500);
            Property(r => r.rel_nomearquivo).IsRequired().HasMaxLength(100);
            Property(r => r.rel_sistema).IsRequired();
            // Identity means inserts leave rel_id out, and EF reads the database-generated value
            // back into the entity after saving.
            Property(r => r.rel_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
