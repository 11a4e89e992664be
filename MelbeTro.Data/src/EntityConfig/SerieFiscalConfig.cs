/*
 * Maps the SerieFiscal entity to public.seriefiscal. mdf_id and ser_serie are required text of at
 * most 10 characters, and loc_id, the emitter, the number and the active flag are required.
 */
namespace MelbeTro.Data.EntityConfig
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using MelbeTro.Domain.Entities;

    public class SerieFiscalConfig : EntityTypeConfiguration<SerieFiscal>
    {
        public SerieFiscalConfig()
        {
            ToTable("seriefiscal", "public");

            HasKey(s => s.ser_id);

            Property(s => s.mdf_id).IsRequired().HasMaxLength(10);
            Property(s => s.loc_id).IsRequired();
            Property(s => s.ser_serie).IsRequired().HasMaxLength(10);
            Property(s => s.ser_emitentedocumento).IsRequired();
            // ser_numero is required but is neither generated nor constrained by this mapping, so
            // nothing here sets or checks its value.
            Property(s => s.ser_numero).IsRequired();
            Property(s => s.ser_ativo).IsRequired();
            Property(s => s.ser_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
