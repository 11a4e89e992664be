/*
 * Maps occurrences on an instalment to public.ocorrenciaparcela, keyed by a generated ocp_id and
 * tied to prc_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OcorrenciaParcelaConfig : EntityTypeConfiguration<OcorrenciaParcela>
    {
        public OcorrenciaParcelaConfig()
        {
            ToTable("ocorrenciaparcela", "public");
            HasKey(o => o.ocp_id);

            // Only prc_id and the timestamp are required. The occurrence text (1500) and contact
            // name (150) are length-limited, and their nullability follows the CLR type.
            Property(o => o.prc_id).IsRequired();
            Property(o => o.ocp_datahora).IsRequired();

            Property(n => n.ocp_ocorrencia)
                .HasMaxLength(1500);

            Property(n => n.ocp_nomecontato)
                .HasMaxLength(150);

            Property(o => o.ocp_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
