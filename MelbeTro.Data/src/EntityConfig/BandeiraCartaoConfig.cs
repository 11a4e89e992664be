/*
 * Maps BandeiraCartao onto public.bandeiracartao, with a required name of up to 100 characters and
 * a required bnd_tbandnfe.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class BandeiraCartaoConfig : EntityTypeConfiguration<BandeiraCartao>
    {
        public BandeiraCartaoConfig()
        {
            ToTable("bandeiracartao", "public");
            HasKey(b => b.bnd_id);

            Property(b => b.bnd_nome).IsRequired().HasMaxLength(100);
            Property(b => b.bnd_tbandnfe).IsRequired();

            // bnd_id is generated by the database on insert and read back by EF.
            Property(b => b.bnd_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
