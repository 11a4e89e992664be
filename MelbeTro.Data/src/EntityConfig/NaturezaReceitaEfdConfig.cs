/*
 * Maps NaturezaReceitaEfd to public.naturezareceitaefd, where every row needs nat_cst of up to 5
 * characters, nat_codigo of up to 30, nat_tabela of up to 100 and nat_descricao of up to 1000.
 * nat_id comes from the database on insert.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NaturezaReceitaEfdConfig : EntityTypeConfiguration<NaturezaReceitaEfd>
    {
        public NaturezaReceitaEfdConfig()
        {
            ToTable("naturezareceitaefd", "public");

            HasKey(n => n.nat_id);

            Property(n => n.nat_cst)
                .IsRequired()
                .HasMaxLength(5);

            Property(n => n.nat_codigo)
                .IsRequired()
                .HasMaxLength(30);

            Property(n => n.nat_tabela)
                .IsRequired()
                .HasMaxLength(100);

            Property(n => n.nat_descricao)
                .IsRequired()
                .HasMaxLength(1000);

            Property(n => n.nat_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
