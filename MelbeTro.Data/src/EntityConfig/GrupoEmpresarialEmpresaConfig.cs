/*
 * Maps GrupoEmpresarialEmpresa to public.grupoempresarialempresa. Each row joins a required gre_id
 * and a required emp_id and carries a required gee_datainclusao. It has its own identity key, and
 * a separate join table gives each row a many-to-many set of Usuarios.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class GrupoEmpresarialEmpresaConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<GrupoEmpresarialEmpresa>
    {
        
        public GrupoEmpresarialEmpresaConfig()
            : base()
        {
            
                            this.ToTable("grupoempresarialempresa", "public");
                            
                this.HasKey(g => g.gee_id);
                            
                this.Property(g => g.gre_id)
                                .IsRequired();
                        
                            this.Property(g => g.emp_id)
                                .IsRequired();
                        
                            this.Property(g => g.gee_datainclusao)
                                .IsRequired();
                        
                    // The database generates gee_id on insert, so new rows get their key only
                    // after saving.
                    this.Property(g => g.gee_id)
                   .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

                    
                // The join table grupoempresarialempresa_usuario stores gee_id on the left and
                // usu_id on the right. Because it references gee_id, not gre_id or emp_id, a user
                // is linked to one specific row of this table, not to every row that shares a
                // gre_id.
                this.HasMany(g => g.Usuarios)
                        .WithMany(u => u.GruposEmpresariaisEmpresas).Map(gu =>
                        {
                            gu.MapLeftKey("gee_id");
                            gu.MapRightKey("usu_id");
                            gu.ToTable("grupoempresarialempresa_usuario", "public");
                        }
                    );
                    
        }
    }
}
