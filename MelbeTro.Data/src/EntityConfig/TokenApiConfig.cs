/*
 * Maps API tokens to public.tokenapi. Each token has a uuid key generated by the database and
 * belongs to a required emp_id and usu_id. It also stores an active flag and a required inclusion
 * date.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class TokenApiConfig: EntityTypeConfiguration<TokenApi>
    {
        public TokenApiConfig()
        {
            ToTable("tokenapi", "public");

            HasKey(aa => aa.tok_id);

            // The column type is forced to uuid. With Identity set, EF leaves tok_id out of the
            // insert and reads back the value the database produces.
            Property(aa => aa.tok_id)
                .HasColumnType("uuid")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity)
                .IsRequired();

            Property(aa => aa.emp_id)
                .IsRequired();

            Property(aa => aa.usu_id)
                .IsRequired();

            // tok_ativo takes EF's default mapping, with no explicit constraints.
            Property(aa => aa.tok_ativo);

            Property(aa => aa.tok_datainclusao)
                .IsRequired();
        }
    }
}
