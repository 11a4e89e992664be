/*
 * Maps ServicoLc116Local for Entity Framework to table servicolc116local in schema public, keyed
 * on lcl_id, requiring lcl_codigoservico of at most four characters.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    /// <summary>
    /// Configuração da entidade ServicoLc116Local.
    /// </summary>
    public class ServicoLc116LocalConfig : EntityTypeConfiguration<ServicoLc116Local>
    {
        public ServicoLc116LocalConfig()
        {
            ToTable("servicolc116local", "public");
            HasKey(s => s.lcl_id);

            Property(s => s.lcl_codigoservico)
                .IsRequired()
                .HasMaxLength(4);

            // The database assigns lcl_id on insert, so values set beforehand are not stored.
            Property(s => s.lcl_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
