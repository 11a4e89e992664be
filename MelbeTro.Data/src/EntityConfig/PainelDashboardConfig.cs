/*
 * Maps PainelDashboard to the paineldashboard table in the public schema, keyed on pnd_id
 * generated by the database.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class PainelDashboardConfig: EntityTypeConfiguration<PainelDashboard>
    {
         public PainelDashboardConfig()
         {
             ToTable("paineldashboard", "public");
             HasKey(p => p.pnd_id);

             // Only the description gets a length cap here. The name is required but keeps the
             // provider's default string size.
             Property(p => p.pnd_nome).IsRequired();
             Property(p => p.pnd_descricao).IsRequired().HasMaxLength(2000);
             // Of the columns set here, only the image may be null.
             Property(p => p.pnd_imagem).IsOptional();
             Property(p => p.pnd_largura).IsRequired();
             Property(p => p.pnd_altura).IsRequired();
             Property(p => p.pnd_diretiva).IsRequired();
             Property(p => p.pnd_planominimo).IsRequired();
             Property(p => p.pnd_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
         }
    }
}
