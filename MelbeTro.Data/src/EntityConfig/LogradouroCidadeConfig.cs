/*
 * Maps LogradouroCidade to the public.logradourocidade table. It gives each of the three link
 * columns, cep_id, log_id and cid_id, its own named index, so a lookup by any one of them can use
 * an index. The database generates lcd_id on insert.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.Infrastructure.Annotations;

namespace MelbeTro.Data.EntityConfig
{
    public class LogradouroCidadeConfig : EntityTypeConfiguration<LogradouroCidade>
    {
        public LogradouroCidadeConfig()
        {
            ToTable("logradourocidade", "public");
            HasKey(l => l.lcd_id);
            // Each IndexAttribute has its own name and no Order, so these calls build three
            // separate single-column, non-unique indexes rather than one composite index.
            Property(l => l.cep_id).HasColumnAnnotation
                                (IndexAnnotation.AnnotationName, new IndexAnnotation(
                                    new IndexAttribute("idx_cep_id")));
            Property(l => l.log_id).HasColumnAnnotation
                                (IndexAnnotation.AnnotationName, new IndexAnnotation(
                                new IndexAttribute("idx_log_id")));
            Property(l => l.cid_id).HasColumnAnnotation
                                (IndexAnnotation.AnnotationName, new IndexAnnotation(
                                    new IndexAttribute("idx_cid_id")));
            Property(l => l.lcd_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
