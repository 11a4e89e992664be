/*
 * Maps NfItemImportacaoAdicao to public.nfitemimportacaoadicao with its own database-generated
 * key. Each row carries a required ndi_id, the same name as the key in the nfitemimportacao
 * mapping, along with a required sequence and number.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemImportacaoAdicaoConfig : EntityTypeConfiguration<NfItemImportacaoAdicao>
    {
        public NfItemImportacaoAdicaoConfig()
        {
            ToTable("nfitemimportacaoadicao", "public");

            HasKey(n => n.nia_id);

            Property(n => n.ndi_id)
                .IsRequired();

            Property(n => n.nia_sequencia)
                .IsRequired();

            Property(n => n.nia_numeroadicao)
                .IsRequired();

            // The optional text columns may be null but are length-capped.
            Property(n => n.nia_codigofabricante)
                .HasMaxLength(60);

            Property(n => n.nia_drawback)
                .HasMaxLength(11);
                
            // The database generates nia_id on insert.
            Property(n => n.nia_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
