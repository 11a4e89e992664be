/*
 * Maps ApiClient to the apiclient table in the public schema using the Entity Framework fluent
 * API. The identifier, emp_id, secret hash and salt, active flag and inclusion date are marked not
 * null, and the name and client id are capped at 200 characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ApiClientConfig : EntityTypeConfiguration<ApiClient>
    {
        public ApiClientConfig()
            : base()
        {
            ToTable("apiclient", "public");

            HasKey(a => a.apc_id);

            // apc_id is configured again at the end as an identity column, so the database assigns
            // it on insert and Entity Framework reads it back; new entities leave it unset.
            Property(a => a.apc_id)
                .IsRequired();

            Property(a => a.emp_id)
                .IsRequired();

            Property(a => a.apc_nome)
                .HasMaxLength(200);

            Property(a => a.apc_clientid)
                .HasMaxLength(200);

            // The hash and salt columns are both not null, so every client row must carry the
            // pair.
            Property(a => a.apc_secrethash)
                .IsRequired();

            Property(a => a.apc_secretsalt)
                .IsRequired();

            Property(a => a.apc_ativo)
                .IsRequired();

            Property(a => a.apc_datainclusao)
                .IsRequired();

            //AUTO-INCREMENT
            Property(a => a.apc_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
