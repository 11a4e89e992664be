/*
 * Maps ControleLoteRps to table controleloterps in schema public. It is keyed by a
 * database-generated clr_id, requires ntf_id and caps two optional strings.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ControleLoteRpsConfig : EntityTypeConfiguration<ControleLoteRps>
    {
        public ControleLoteRpsConfig()
        {
            //**********************************
            //Configurações para a entidade ControleLoteRps
            //**********************************
            this.ToTable("controleloterps", "public");
            this.HasKey(n => n.clr_id);

            // Every row must carry ntf_id. clr_linknfse and clr_chavedps stay nullable, limited to
            // 255 and 60 characters respectively.
            this.Property(n => n.ntf_id)
                .IsRequired();

            this.Property(n => n.clr_linknfse)
                .HasMaxLength(255);

            this.Property(n => n.clr_chavedps)
                .HasMaxLength(60);

            this.Property(n => n.clr_id)
               .HasDatabaseGeneratedOption(
                   DatabaseGeneratedOption.Identity);

        }
    }
}
