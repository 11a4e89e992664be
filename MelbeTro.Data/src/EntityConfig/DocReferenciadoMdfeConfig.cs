/*
 * Maps documents referenced by an MDF-e to public.docreferenciadomdfe, with a database-generated
 * doc_id key, a required access key, model and sequence, and fixed decimal precision for value and
 * weight.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class DocReferenciadoMdfeConfig : EntityTypeConfiguration<DocReferenciadoMdfe>
    {
        public DocReferenciadoMdfeConfig()
        {
            ToTable("docreferenciadomdfe", "public");
            HasKey(e => e.doc_id);
            Property(e => e.doc_chaveacesso).IsRequired().HasMaxLength(44);
            Property(e => e.doc_modelodoc).IsRequired().HasMaxLength(2);
            // Precision (15,2) allows 13 integer digits and 2 decimals, e.g. 1234567890123.45.
            // Weight (11,4) allows 7 integer digits and 4 decimals, e.g. 1234567.1234.
            Property(e => e.doc_valortotal).HasPrecision(15, 2);
            Property(e => e.doc_pesobruto).HasPrecision(11, 4);
            Property(e => e.doc_sequencia).IsRequired();
            Property(e => e.doc_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
