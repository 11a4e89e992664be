/*
 * Maps CfopCupomFiscal to the cfopcupomfiscal table in the public schema, where every column other
 * than the key is required.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CfopCupomFiscalConfig : EntityTypeConfiguration<CfopCupomFiscal>
    {
        public CfopCupomFiscalConfig()
        {
            ToTable("cfopcupomfiscal", "public");

            HasKey(c => c.ccf_id);

            // The CST and CFOP codes are both NOT NULL and hold at most five characters.
            Property(c => c.ccf_cst).IsRequired().HasMaxLength(5);
            Property(c => c.ccf_cfop).IsRequired().HasMaxLength(5);
            Property(c => c.ccf_tipoestabelecimento).IsRequired();
            // ccf_tipoestabelecimento and ccf_vendaforaestabelecimento are both required, so each
            // row carries the establishment type together with the flag for sales outside the
            // establishment.
            Property(c => c.ccf_vendaforaestabelecimento).IsRequired();

            Property(c => c.ccf_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
