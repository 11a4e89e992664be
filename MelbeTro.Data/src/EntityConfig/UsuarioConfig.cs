/*
 * Maps the user entity to its table, key and column limits. It also maps a unique e-mail index, an
 * optional self-reference to a supervisor, and two separate user-to-location link tables.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration.Configuration;

namespace MelbeTro.Data.EntityConfig
{
    /// <summary>
    /// Maps users to public.usuario; picked up by reflection in MelbeTroContext, so it needs a public
    /// parameterless constructor.
    /// </summary>
    public class UsuarioConfig : EntityTypeConfiguration<Usuario>
    {
        public UsuarioConfig()
        {
            //Table/Key
            ToTable("usuario", "public");
            HasKey(c => c.usu_id);


            //Properties
            Property(c => c.usu_nome).IsRequired();

            // The Endereco member of usu_email is stored in a column named usu_email, capped at
            // 254 characters. The unique index IX_EmailUsuario rejects a second user with the same
            // address.
            Property(c => c.usu_email.Endereco)
                .HasColumnName("usu_email")
                .HasMaxLength(254)
                .HasColumnAnnotation("Index",
                    new IndexAnnotation(
                    new IndexAttribute(
                        "IX_EmailUsuario", 1)
                    { IsUnique = true }));

            // Without this explicit limit, the password column would fall back to the
            // 255-character string convention.
            Property(c => c.usu_senha)
                .HasMaxLength(150);

            Property(c => c.usu_datainclusao)
                .IsRequired();

            Property(c => c.usu_admin)
                .IsRequired();

            Property(c => c.usu_suporte)
                .IsRequired();

            Property(c => c.usu_sac)
                .IsRequired();

            Property(c => c.usu_avatar_gmail)
                .HasMaxLength(500);


            // The supervisor is another user, referenced by the nullable usu_supervisor key.
            // WithMany() has no argument, so a supervisor has no collection of subordinates.
            HasOptional(c => c.Supervisor)
                .WithMany()
                .HasForeignKey(c => c.usu_supervisor);



            //Conventions
            Property(c => c.usu_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            //Relation 1:m
            this.HasMany(u => u.Locais)
                .WithMany(l => l.Usuarios)
                 .Map(ul =>
                 {
                     // Both sides are many-to-many through a join table keyed by usu_id and
                     // loc_id. This table links users to locations.
                     ul.MapLeftKey("usu_id");
                     ul.MapRightKey("loc_id");
                     ul.ToTable("usuario_local", "public");
                 });


            //Relation 1:m
            this.HasMany(u => u.LocaisCatalago)
                .WithMany(l => l.UsuariosCatalago)
                 .Map(ul =>
                 {
                     // This uses the same key names as the mapping above but writes to its own
                     // table, so catalogue links are separate from the ordinary user-location
                     // links.
                     ul.MapLeftKey("usu_id");
                     ul.MapRightKey("loc_id");
                     ul.ToTable("usuariocatalagolocal", "public");
                 });
        }


    }
}
