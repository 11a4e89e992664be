/*
 * Maps NotaFiscalObra to public.notafiscalobra as an optional one-to-one extension of NotaFiscal
 * keyed by the same ntf_id, and sets names and length limits for its nfo_ columns.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NotaFiscalObraConfig : EntityTypeConfiguration<NotaFiscalObra>
    {
        public NotaFiscalObraConfig()
        {
            ToTable("notafiscalobra", "public");

            HasKey(n => n.ntf_id);

            // Cascade delete is off, so a NotaFiscal that has a row here cannot be deleted until
            // that row is removed.
            HasRequired(n => n.NotaFiscal)
                .WithOptional()
                .WillCascadeOnDelete(false);

            // ntf_id is not generated because it must match the related NotaFiscal's key.
            Property(n => n.ntf_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

            // Without HasColumnName, the complex-type member CodigoCep would get Entity
            // Framework's default column name nfo_cep_CodigoCep.
            Property(n => n.nfo_cep.CodigoCep).HasColumnName("nfo_cep").HasMaxLength(8);
            Property(n => n.nfo_cobra).HasMaxLength(60);
            Property(n => n.nfo_inscimobfisc).HasMaxLength(60);
            Property(n => n.nfo_ccib).HasMaxLength(60);
            Property(n => n.nfo_logradouro).HasMaxLength(60);
            Property(n => n.nfo_numero).HasMaxLength(10);
            Property(n => n.nfo_complemento).HasMaxLength(60);
            Property(n => n.nfo_bairro).HasMaxLength(60);
        }
    }
}
