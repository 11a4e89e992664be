/*
 * Maps ApiClientEscopo to the apiclientescopo table in the public schema, keyed by a
 * database-generated ace_id, requiring apc_id and limiting ace_escopo to 200 characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ApiClientEscopoConfig : EntityTypeConfiguration<ApiClientEscopo>
    {
        public ApiClientEscopoConfig()
            : base()
        {
            ToTable("apiclientescopo", "public");

            HasKey(a => a.ace_id);

            // apc_id is mandatory, so each scope row must carry a client id.
            Property(a => a.apc_id)
                .IsRequired();

            Property(a => a.ace_escopo)
                .HasMaxLength(200);

            //AUTO-INCREMENT
            Property(a => a.ace_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
