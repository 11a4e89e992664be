/*
 * Maps MvaOrigemDestino to public.mvaorigemdestino. Each row pairs a required two-character
 * mva_uforigem with a required two-character mva_ufdestino and holds several percentages, plus two
 * optional formula texts of up to 200 characters. The database generates mva_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class MvaOrigemDestinoConfig : EntityTypeConfiguration<MvaOrigemDestino>
    {
        public MvaOrigemDestinoConfig()
        {
            ToTable("mvaorigemdestino", "public");

            HasKey(mod => mod.mva_id);

            Property(mod => mod.mva_uforigem)
                .IsRequired()
                .HasMaxLength(2);
        
            Property(mod => mod.mva_ufdestino)
                .IsRequired()
                .HasMaxLength(2);

            // Precision 7 with scale 4 leaves three digits before the point, so 999.9999 is the
            // largest value. The same limit applies to every column here that is set to (7, 4).
            Property(mod => mod.mva_percmva)
                .IsRequired()
                .HasPrecision(7, 4);

            Property(mod => mod.mva_percaliquotaicmsreducao)
                .IsOptional()
                .HasPrecision(7, 4);

            // Unlike the other percentages, this one keeps only two decimals, and precision 7 with
            // scale 2 allows values up to 99999.99.
            Property(mod => mod.mva_percaliquotaicms)
                .IsRequired()
                .HasPrecision(7, 2);

            Property(mod => mod.mva_ajustado)
                .IsOptional()
                .HasPrecision(7, 4);

            Property(mod => mod.mva_simplesnacional)
                .IsOptional()
                .HasPrecision(7, 4);

            Property(mod => mod.mva_formulabc).HasMaxLength(200);
            Property(mod => mod.mva_formulast).HasMaxLength(200);

            Property(mod => mod.mva_id)
                    .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
