/*
 * Maps GrupoUsuario to public.grupousuario and requires emp_id, gru_nome and gru_ativo. Its key
 * comes from the database, and groups link to users many-to-many through the table
 * usuario_grupousuario.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class GrupoUsuarioConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<GrupoUsuario>
    {
        
        public GrupoUsuarioConfig()
            : base()
        {
            
                            this.ToTable("grupousuario", "public");
                            
                this.HasKey(g => g.gru_id);
                            
                this.Property(g => g.emp_id)
                                .IsRequired();
                        
                            this.Property(g => g.gru_nome)
                                .IsRequired()
                                .HasMaxLength(80);
                        
                            // gru_descricao is not required, so it may be null, and it holds up to
                            // 500 characters.
                            this.Property(g => g.gru_descricao)
                                .HasMaxLength(500);
                        
                            this.Property(g => g.gru_ativo)
                                .IsRequired();
                        
                    // gru_id is generated by the database on insert.
                    this.Property(g => g.gru_id)
                   .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

                            // usuario_grupousuario holds gru_id as the left key for this group and
                            // usu_id as the right key for the user. Adding a user to the Usuario
                            // collection and saving inserts one row there, and removing the user
                            // deletes that row.
                            this.HasMany(g => g.Usuario)
                    .WithMany(l => l.GrupoUsuario).Map(ul =>
                        {
                            ul.MapLeftKey("gru_id");
                            ul.MapRightKey("usu_id");
                            ul.ToTable("usuario_grupousuario", "public");
                        }
                    );
                    
        }
    }
}
