/*
 * Maps MDF-e manifests to public.manifestodocfiscaleletronico with a database-generated mdf_id
 * key. Only column lengths are set, so every text property here may be null.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ManifestoDocFiscalEletronicoConfig : EntityTypeConfiguration<ManifestoDocFiscalEletronico>
    {
        public ManifestoDocFiscalEletronicoConfig()
        {
            ToTable("manifestodocfiscaleletronico", "public");
            HasKey(e => e.mdf_id);
            Property(e => e.mdf_chavemdfe).HasMaxLength(44);
            Property(e => e.mdf_protocolomdfe).HasMaxLength(50);
            Property(e => e.mdf_xmotivo).HasMaxLength(255);
            // The start and end state codes each allow two characters.
            Property(e => e.mdf_ufinicio).HasMaxLength(2);
            Property(e => e.mdf_uffim).HasMaxLength(2);
            Property(e => e.mdf_ibgemunfim).HasMaxLength(9);
            Property(e => e.mdf_infadicionalfisco).HasMaxLength(2000);
            // The complementary information allows 5000 characters, more than the 2000 allowed for
            // the fiscal-authority information.
            Property(e => e.mdf_infcomplentar).HasMaxLength(5000);
            Property(e => e.mdf_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
