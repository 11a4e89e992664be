/*
 * Maps batch occurrences to public.ocorrencialote, keyed by a generated ocl_id, with a description
 * of up to 1500 characters.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    /// <summary>
    /// This class is internal, so only code in this assembly can register it.
    /// </summary>
    internal class OcorrenciaLoteConfig : EntityTypeConfiguration<OcorrenciaLote>
    {
        public OcorrenciaLoteConfig()
        {
            ToTable("ocorrencialote", "public");
            HasKey(o => o.ocl_id);

            // A call with no facets keeps the conventional mapping, so nullability follows the CLR
            // type.
            Property(o => o.prl_id);
            Property(o => o.ocl_descricao)
                .HasMaxLength(1500);
            Property(o => o.ocl_datainclusao);

            Property(o => o.ocl_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
