/*
 * Maps CaucaoTitulo to the caucaotitulo table in the public schema, where each row carries mcc_id,
 * chq_id and bol_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CaucaoTituloConfig : EntityTypeConfiguration<CaucaoTitulo>
    {
        public CaucaoTituloConfig()
        {
            ToTable("caucaotitulo", "public");

            HasKey(c => c.cau_id);

            // mcc_id, chq_id and bol_id are each NOT NULL, so every row must carry all three
            // values.
            Property(c => c.mcc_id).IsRequired();
            Property(c => c.chq_id).IsRequired();
            Property(c => c.bol_id).IsRequired();

            Property(c => c.cau_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
