/*
 * Maps NfeDestinada to public.nfedestinada, keyed by nfd_chavenfe. The issuer document and name,
 * the dates, the type, the total, the protocol and the status columns are all required, and
 * nfd_manifestodestinatario is the only nullable column.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class NfeDestinadaConfig : EntityTypeConfiguration<NfeDestinada>
    {
        public NfeDestinadaConfig()
        {
            ToTable("nfedestinada", "public");

            HasKey(n => n.nfd_chavenfe);
            Property(n => n.nfd_cpfcnpjemissor).IsRequired().HasMaxLength(14);
            Property(n => n.nfd_nomeemissor).IsRequired().HasMaxLength(60);
            Property(n => n.nfd_datahoraemissao).IsRequired();
            Property(n => n.nfd_tipodocumento).IsRequired();
            // Precision 13 with scale 2 allows eleven digits before the point, up to
            // 99999999999.99.
            Property(n => n.nfd_valortotal).IsRequired().HasPrecision(13, 2);
            Property(n => n.nfd_datahoraautorizacao).IsRequired();
            Property(n => n.nfd_protocolo).IsRequired().HasMaxLength(20);
            Property(n => n.nfd_manifestodestinatario).IsOptional();
            Property(n => n.nfd_situacaonfe).IsRequired();
        }
    }
}
