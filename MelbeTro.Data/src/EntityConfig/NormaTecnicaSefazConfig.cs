/*
 * Maps NormaTecnicaSefaz to the normatecnicasefaz table in the public schema, keyed by nts_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NormaTecnicaSefazConfig : EntityTypeConfiguration<NormaTecnicaSefaz>
    {
        public NormaTecnicaSefazConfig()
        {
            ToTable("normatecnicasefaz", "public");

            // No facets are set for any other property, so their mapping follows EF conventions.
            HasKey(nt => nt.nts_id);
        }
    }
}
