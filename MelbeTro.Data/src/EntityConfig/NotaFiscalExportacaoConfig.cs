/*
 * Maps NotaFiscalExportacao to table notafiscalexportacao in schema public as a one-to-zero-or-one
 * extension of NotaFiscal. ntf_id serves as both its key and its link to NotaFiscal.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class NotaFiscalExportacaoConfig : EntityTypeConfiguration<NotaFiscalExportacao>
    {
        public NotaFiscalExportacaoConfig()
        {
            //**********************************
            //Configurações para a entidade NotaFiscalExportacao
            //**********************************
            this.ToTable("notafiscalexportacao", "public");
            this.HasKey(n => n.ntf_id);

            // HasRequired with WithOptional makes this entity the dependent of a shared-key
            // association: its ntf_id must equal an existing NotaFiscal key.
            // WillCascadeOnDelete(false) means deleting a NotaFiscal does not remove this row.
            this.HasRequired(n => n.NotaFiscal).WithOptional().WillCascadeOnDelete(false);
            // None is needed because the key is copied from the related NotaFiscal rather than
            // generated. The caller or Entity Framework must supply it before insert.
            this.Property(n => n.ntf_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

            // nte_ufsaidapais and nte_localexporta are required, with caps of 2 and 60 characters.
            // nte_localdespacho below is nullable, capped at 60.
            this.Property(n => n.nte_ufsaidapais)
                .IsRequired()
                .HasMaxLength(2);

            this.Property(n => n.nte_localexporta)
                .IsRequired()
                .HasMaxLength(60);

            this.Property(n => n.nte_localdespacho)
                .HasMaxLength(60);
        }
    }
}
