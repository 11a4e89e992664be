/*
 * Maps Pdv to the pdv table in the public schema, keyed on a database-generated pdv_id, and links
 * it to the SerieFiscal and SerieFiscalNfe navigations through separate optional foreign keys.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class PdvConfig : EntityTypeConfiguration<Pdv>
    {
        public PdvConfig()
        {
            ToTable("pdv", "public");
            HasKey(p => p.pdv_id);
            Property(p => p.pdv_registro).IsRequired();
            Property(p => p.pdv_dataregistro).IsRequired();
            Property(p => p.pdv_ativado).IsRequired();
			// The computer name takes at most 15 characters and the local IP 50, which is enough
			// for the longest IPv6 text form.
			Property(p => p.pdv_nomecomputador).IsRequired().HasMaxLength(15);
			Property(p => p.pdv_ipredelocal).IsRequired().HasMaxLength(50);
            Property(p => p.pdv_cpu).IsRequired().HasMaxLength(50);
            Property(p => p.pdv_ram).IsRequired();
            Property(p => p.pdv_disco).IsRequired();
            Property(p => p.pdv_resolucaotela).IsRequired().HasMaxLength(10);
            Property(p => p.pdv_sistemaoperacional).IsRequired().HasMaxLength(50);
            // The four pdv_nro columns are nullable.
            Property(p => p.pdv_nrocondicional).IsOptional();
            Property(p => p.pdv_nroorcamento).IsOptional();
            Property(p => p.pdv_nropedido).IsOptional();
            Property(p => p.pdv_nroprevenda).IsOptional();
            Property(p => p.pdv_versaoatualpdv).HasMaxLength(30);

            // Each navigation names its own inverse collection and foreign key, so ser_idnfe and
            // ser_id form two independent optional relationships instead of one shared by
            // convention.
            HasOptional(d => d.SerieFiscalNfe)
                .WithMany(s => s.PdvNfe)
                .HasForeignKey(i => i.ser_idnfe);

            HasOptional(d => d.SerieFiscal)
                .WithMany(s => s.Pdvs)
                .HasForeignKey(i => i.ser_id);

            Property(p => p.pdv_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
