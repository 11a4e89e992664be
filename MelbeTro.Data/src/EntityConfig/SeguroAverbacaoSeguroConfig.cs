/*
 * Maps SeguroAverbacaoSeguro to seguroaverbacaoseguro. Rows are keyed by a generated avs_id and
 * tied to a required avb_id, with optional length-capped text columns and one amount.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class SeguroAverbacaoSeguroConfig : EntityTypeConfiguration<SeguroAverbacaoSeguro>
    {
        public SeguroAverbacaoSeguroConfig()
        {
            this.ToTable("seguroaverbacaoseguro", "public");

            this.HasKey(n => n.avs_id);

            this.Property(n => n.avb_id).IsRequired();
            this.Property(n => n.avs_numeroaverbacao).HasMaxLength(40);
            // avs_cnpjseguradora has the same 14-character cap as sgr_cnpj in seguradora.
            this.Property(n => n.avs_cnpjseguradora).HasMaxLength(14);
            this.Property(n => n.avs_nomeseguradora).HasMaxLength(60);
            this.Property(n => n.avs_numeroapolice).HasMaxLength(32);
            // Precision 15,2 stores amounts up to 9999999999999.99.
            this.Property(n => n.avs_valoraverbado).HasPrecision(15, 2);

            this.Property(e => e.avs_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
