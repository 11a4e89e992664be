/*
 * Maps NfItemLote to public.nfitemlote with a database-generated key. Each row links an nfi_id and
 * a prl_id with a quantity, and no relationships are configured in this class.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemLoteConfig : EntityTypeConfiguration<NfItemLote>
    {
        public NfItemLoteConfig()
        {
            ToTable("nfitemlote", "public");

            HasKey(n => n.nfl_id);

            Property(n => n.nfl_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(n => n.nfi_id);

            Property(n => n.prl_id);

            // Precision (15, 3) allows three decimal places and 12 integer digits, up to
            // 999999999999.999.
            Property(n => n.nfl_qtde)
                .HasPrecision(15,3);

        }
    }
}
