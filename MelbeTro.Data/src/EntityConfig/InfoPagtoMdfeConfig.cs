/*
 * Maps InfoPagtoMdfe onto public.infopagtomdfe. The payer name and ipa_indpagamento are required.
 * The document, bank, agency and ipa_chavepix columns are only length-limited, so they may be
 * null.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class InfoPagtoMdfeConfig : EntityTypeConfiguration<InfoPagtoMdfe>
    {
        /// <summary>
        /// Classe com dados de configuração da tabela infopagtomdfe
        /// </summary>
        public InfoPagtoMdfeConfig()
        {
            this.ToTable("infopagtomdfe", "public");

            this.HasKey(ip => ip.ipa_id);

            // A required column of at most 60 characters.
            this.Property(ip => ip.ipa_nomepagador).IsRequired().HasMaxLength(60);
            // Optional and up to 14 characters; ipa_cnpjipef below has the same limit.
            this.Property(ip => ip.ipa_cpfcnpj).HasMaxLength(14);
            this.Property(ip => ip.ipa_indpagamento).IsRequired();
            this.Property(ip => ip.ipa_cnpjipef).HasMaxLength(14);
            // Bank code up to 5 characters, and agency code up to 10 on the next line.
            this.Property(ip => ip.ipa_codigobanco).HasMaxLength(5);
            this.Property(ip => ip.ipa_codigoagencia).HasMaxLength(10);
            this.Property(ip => ip.ipa_chavepix).HasMaxLength(60);

            // The database assigns ipa_id on insert.
            this.Property(h => h.ipa_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
