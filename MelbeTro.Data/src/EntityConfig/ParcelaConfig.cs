/*
 * Maps Parcela to the parcela table in the public schema, keyed on a database-generated prc_id,
 * and indexes the prc_estornado column.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ParcelaConfig : EntityTypeConfiguration<Parcela>
    {
        public ParcelaConfig()
        {
            ToTable("parcela", "public");
            HasKey(p => p.prc_id);
            // cpr_id, prc_numeroparcela, the value, the due date and prc_estornado must be
            // present, and only bol_id may be null.
            Property(p => p.cpr_id).IsRequired();            
            Property(p => p.bol_id).IsOptional();
            Property(p => p.prc_numeroparcela).IsRequired();
            Property(p => p.prc_valor).IsRequired();
            Property(p => p.prc_datavencimento).IsRequired();
            Property(p => p.prc_estornado).IsRequired();

            Property(p => p.prc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // Adds a non-unique index named idx_mcc_estornado on prc_estornado through a column
            // annotation.
            Property(p => p.prc_estornado).HasColumnAnnotation(IndexAnnotation.AnnotationName, new IndexAnnotation(new IndexAttribute("idx_mcc_estornado")));
        }
    }
}
