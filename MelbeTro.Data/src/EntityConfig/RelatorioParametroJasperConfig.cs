/*
 * Maps the RelatorioParametroJasper entity to public.relatorioparametrojasper. The required rel_id
 * ties each row to a report, while the required row, column and order values position it. The
 * required label and element type and the optional name, placeholder, required-message and options
 * hold its text.
 */
namespace MelbeTro.Data.EntityConfig
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using MelbeTro.Domain.Entities;

    public class RelatorioParametroJasperConfig : EntityTypeConfiguration<RelatorioParametroJasper>
    {
        public RelatorioParametroJasperConfig()
        {
            ToTable("relatorioparametrojasper", "public");

            HasKey(r => r.rpj_id);

            Property(r => r.rel_id).IsRequired();
            Property(r => r.rpj_nomeelemento).HasMaxLength(50);
            Property(r => r.rpj_linha).IsRequired();
            Property(r => r.rpj_coluna).IsRequired();
            Property(r => r.rpj_label).IsRequired().HasMaxLength(50);
            Property(r => r.rpj_tipoelemento).IsRequired().HasMaxLength(50);
            Property(r => r.rpj_mensagemobrigatorio).HasMaxLength(50);
            Property(r => r.rpj_placeholder).HasMaxLength(50);
            // Options get up to 300 characters, six times the 50 allowed for every other text
            // column here.
            Property(r => r.rpj_options).HasMaxLength(300);
            Property(r => r.rpj_ordem).IsRequired();
            // The database assigns rpj_id on insert, and EF copies it back after saving.
            Property(r => r.rpj_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
