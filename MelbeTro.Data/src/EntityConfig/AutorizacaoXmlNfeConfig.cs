/*
 * Maps AutorizacaoXmlNfe onto table public.autorizacaoxmlnfe for Entity Framework: key, required
 * columns and a text length limit.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class AutorizacaoXmlNfeConfig : EntityTypeConfiguration<AutorizacaoXmlNfe>
    {
        public AutorizacaoXmlNfeConfig()
        {
            this.ToTable("autorizacaoxmlnfe", "public");

            this.HasKey(a => a.axn_id);

            this.Property(a => a.loc_id)
                .IsRequired();

            this.Property(a => a.axn_cnpjcpf)
                .IsRequired()
                .HasMaxLength(20);

            // Identity makes the database assign axn_id on insert; a value set in code before
            // saving isn't written.
            this.Property(a => a.axn_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }
    }
}
