/*
 * Maps Cheque to the cheque table in the public schema. The bank, agency, number, issue date,
 * value, mcc_id and pes_id columns are required, and the other text columns are optional with
 * length limits.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ChequeConfig : EntityTypeConfiguration<Cheque>
    {
        public ChequeConfig()
        {
            ToTable("cheque", "public");

            HasKey(c => c.chq_id);

            // ban_id is a required text column of at most five characters, not a numeric key.
            Property(c => c.ban_id).IsRequired().HasMaxLength(5);
            Property(c => c.mcc_id).IsRequired();
            Property(c => c.pes_id).IsRequired();
            Property(c => c.chq_agencia).IsRequired().HasMaxLength(10);
            Property(c => c.chq_numero).IsRequired().HasMaxLength(15);
            Property(c => c.chq_dataemissao).IsRequired();
            Property(c => c.chq_valor).IsRequired();
            Property(c => c.chq_codigocompensacao).HasMaxLength(15);
            // chq_c1, chq_c2 and chq_c3 hold a single character each and may be null.
            Property(c => c.chq_c1).HasMaxLength(1);
            Property(c => c.chq_c2).HasMaxLength(1);
            Property(c => c.chq_c3).HasMaxLength(1);
            Property(c => c.chq_serie).HasMaxLength(10);
            Property(c => c.chq_contacorrente).HasMaxLength(15);
            // chq_cmc7 is optional and holds at most 34 characters.
            Property(c => c.chq_cmc7).HasMaxLength(34);

            Property(c => c.chq_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
