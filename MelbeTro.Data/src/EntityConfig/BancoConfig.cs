/*
 * Maps Banco onto public.banco, whose key ban_id is set by the application because no
 * database-generated option is given.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class BancoConfig : EntityTypeConfiguration<Banco>
    {
        public BancoConfig()
        {
            ToTable("banco", "public");
            HasKey(b => b.ban_id);

            // The five-character cap on the key matches the ban_id length declared in
            // BoletoConfig, so both columns hold the same values.
            Property(b => b.ban_id).HasMaxLength(5);

            Property(b => b.ban_digitoverificador).IsRequired().HasMaxLength(5);
            Property(b => b.ban_descricao).IsRequired().HasMaxLength(150);
            Property(b => b.ban_emiteboleto).IsRequired();
            // The remessa file name and extension columns have caps but may be null.
            Property(b => b.ban_nomearquivoremessa).HasMaxLength(50);
            Property(b => b.ban_extensaoaquivoremessa).HasMaxLength(10);
        }
    }
}
