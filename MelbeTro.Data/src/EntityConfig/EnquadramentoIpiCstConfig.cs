/*
 * Maps EnquadramentoIpiCst to table enquadramentoipicst, keyed by an eic_id that the database
 * generates. Each row pairs a required cip_id of up to five characters with a required cei_id of
 * up to three, the same length as the key in EnquadramentoIpiConfig.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class EnquadramentoIpiCstConfig : EntityTypeConfiguration<EnquadramentoIpiCst>
    {
        public EnquadramentoIpiCstConfig()
        {
            ToTable("enquadramentoipicst", "public");
            HasKey(e => e.eic_id);

            Property(e => e.cip_id).IsRequired().HasMaxLength(5);
            Property(e => e.cei_id).IsRequired().HasMaxLength(3);
            Property(e => e.eic_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);            
        }
    }
}
