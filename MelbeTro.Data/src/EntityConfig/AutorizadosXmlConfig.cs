/*
 * Maps AutorizadosXml onto public.autorizadosxml, keyed by axn_id and requiring both emp_id and a
 * document string.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class AutorizadosXmlConfig : EntityTypeConfiguration<AutorizadosXml>
    {
        public AutorizadosXmlConfig()
        {
            ToTable("autorizadosxml", "public");
            HasKey(a => a.axn_id);

            Property(a => a.emp_id).IsRequired();
            Property(a => a.axn_cnpjcpf).IsRequired().HasMaxLength(20);

            // With Identity, an insert leaves axn_id to the database, and EF reads the new value
            // back after SaveChanges.
            Property(a => a.axn_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
