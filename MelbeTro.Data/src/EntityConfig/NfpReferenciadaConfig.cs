/*
 * Maps NfpReferenciada to table nfpreferenciada in schema public with identity key nfp_id, marks
 * most columns NOT NULL and limits string lengths. nfp_chave is the only column made explicitly
 * nullable.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class NfpReferenciadaConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<NfpReferenciada>
    {
        public NfpReferenciadaConfig()
        {
            this.ToTable("nfpreferenciada", "public");

            // Primary Key
            this.HasKey(n => n.nfp_id);

            // Properties
            this.Property(n => n.ntf_id).IsRequired();
            this.Property(n => n.nfp_codigoibgeuf).IsRequired();
            this.Property(n => n.nfp_dataemissao).IsRequired();
            this.Property(n => n.nfp_cnpjcpfemitente).IsRequired().HasMaxLength(15);
            this.Property(n => n.nfp_chave).IsOptional().HasMaxLength(44);
            // nfp_ieemitente is a complex type, and by EF convention its NumeroInscricaoEstadual
            // would become column nfp_ieemitente_NumeroInscricaoEstadual. HasColumnName stores it
            // in plain column nfp_ieemitente instead, limited to 18 characters.
            this.Property(n => n.nfp_ieemitente.NumeroInscricaoEstadual).HasColumnName("nfp_ieemitente").HasMaxLength(18);
            this.Property(n => n.nfp_modelo).IsRequired().HasMaxLength(2);
            this.Property(n => n.nfp_serie).IsRequired().HasMaxLength(3);
            this.Property(n => n.nfp_numeronota).IsRequired();

            this.Property(n => n.nfp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
