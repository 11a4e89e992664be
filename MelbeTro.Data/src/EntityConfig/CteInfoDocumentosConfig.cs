/*
 * Maps CteInfoDocumentos to cteinfodocumentos, with each row tied to a required cte_id under an
 * identity cid_id. Six monetary columns share precision 16 and scale 2, cid_chave is capped at 44
 * characters and cid_pinsuframa at 9.
 */
#region

using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class CteInfoDocumentosConfig : EntityTypeConfiguration<CteInfoDocumentos>
    {
        public CteInfoDocumentosConfig()
        {
            ToTable("cteinfodocumentos", "public");
            HasKey(n => n.cid_id);
            Property(n => n.cte_id).IsRequired();
            // A value longer than 44 characters fails validation when the context saves.
            Property(n => n.cid_chave).HasMaxLength(44);
            // This and the next five value columns all use 16,2, which gives up to 14 integer
            // digits and two decimals, e.g. 1500.75.
            Property(n => n.cid_valorbcicms).HasPrecision(16, 2);
            Property(n => n.cid_valoricms).HasPrecision(16, 2);
            Property(n => n.cid_valorbcicmsst).HasPrecision(16, 2);
            Property(n => n.cid_valoricmsst).HasPrecision(16, 2);
            Property(n => n.cid_valorprodutos).HasPrecision(16, 2);
            Property(n => n.cid_valornf).HasPrecision(16, 2);
            Property(n => n.cid_pinsuframa).HasMaxLength(9);
            Property(n => n.cid_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
