/*
 * Maps VigenciaFiscalItem to public.vigenciafiscalitem with a database-generated vii_id key. Each
 * row links through icm_idatual and icm_idnovo to the required records behind its
 * TributacaoIcmsAtual and TributacaoIcmsNovo navigations.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class VigenciaFiscalItemConfig : EntityTypeConfiguration<VigenciaFiscalItem>
    {
        public VigenciaFiscalItemConfig()
        {
            ToTable("vigenciafiscalitem", "public");
            HasKey(u => u.vii_id);

            Property(u => u.pro_id).IsRequired();
            Property(u => u.icm_idatual).IsRequired();
            Property(u => u.icm_idnovo).IsRequired();
            // This column is optional with precision 16 and scale 3, so it allows thirteen digits
            // before the point and three after.
            Property(u => u.vii_estoque).IsOptional().HasPrecision(16, 3);
            Property(u => u.vii_processado).IsRequired();
            Property(u => u.vii_datainclusao).IsRequired();

            // Each navigation is tied to its own foreign key column. WithMany() without an
            // argument gives the other side no collection back to this entity.
            HasRequired(d => d.TributacaoIcmsAtual)
                .WithMany()
                .HasForeignKey(i => i.icm_idatual);

            HasRequired(d => d.TributacaoIcmsNovo)
                .WithMany()
                .HasForeignKey(i => i.icm_idnovo);

            Property(b => b.vii_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
