/*
 * Maps Cbo to the cbo table in the public schema, with a description and active flag that are both
 * required.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CboConfig : EntityTypeConfiguration<Cbo>
    {
        public CboConfig()
        {
            ToTable("cbo", "public");

            HasKey(c => c.cbo_id);

            Property(c => c.cbo_descricao).IsRequired().HasMaxLength(250);
            // cbo_numero is optional and holds at most six characters.
            Property(c => c.cbo_numero).HasMaxLength(6);
            Property(c => c.cbo_ativo).IsRequired();
        }
    }
}
