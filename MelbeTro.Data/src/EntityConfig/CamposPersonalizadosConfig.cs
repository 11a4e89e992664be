/*
 * Maps custom field definitions to public.campospersonalizados. Each row is tied to an emp_id and
 * an entity type and places one named element by order, row and column. Label, placeholder,
 * required-message and options texts are optional.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CamposPersonalizadosConfig : EntityTypeConfiguration<CamposPersonalizados>
    {
        public CamposPersonalizadosConfig()
        {
            ToTable("campospersonalizados", "public");

            HasKey(c => c.cap_id);

            Property(c => c.emp_id).IsRequired();
            Property(c => c.cap_tipoentidade).IsRequired();
            Property(c => c.cap_ordem).IsRequired();
            Property(c => c.cap_nomeelemento).IsRequired().HasMaxLength(100);
            Property(c => c.cap_linha).IsRequired();
            Property(c => c.cap_coluna).IsRequired();
            // These three display texts have no IsRequired call, so they may be null, unlike
            // cap_nomeelemento, which has the same 100-character limit.
            Property(c => c.cap_label).HasMaxLength(100);
            Property(c => c.cap_placeholder).HasMaxLength(100);
            Property(c => c.cap_mensagemobrigatorio).HasMaxLength(100);
            // At 1000 characters, the options text is the widest column in this table.
            Property(c => c.cap_options).HasMaxLength(1000);
            Property(c => c.cap_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
