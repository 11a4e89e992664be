/*
 * Maps ControleDocumentoEletronico to table controledocumentoeletronico in schema public. It is
 * keyed by a database-generated cde_id, requires a 44-character cde_chaveacesso and limits the
 * optional cde_protocolo and cde_xmotivo strings.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ControleDocumentoEletronicoConfig : EntityTypeConfiguration<ControleDocumentoEletronico>
    {
        public ControleDocumentoEletronicoConfig()
        {
            //**********************************
            //Configurações para a entidade ControleDocumentoEletronico
            //**********************************
            this.ToTable("controledocumentoeletronico", "public");
            this.HasKey(r => r.cde_id);

            // cde_chaveacesso is the only required string in this mapping, capped at 44
            // characters. cde_protocolo (50) and cde_xmotivo (100) below remain nullable.
            this.Property(r => r.cde_chaveacesso)
                .HasMaxLength(44)
                .IsRequired();

            this.Property(r => r.cde_protocolo)
                .HasMaxLength(50);

            this.Property(r => r.cde_xmotivo)
                .HasMaxLength(100);

            // The database assigns cde_id on insert, so new entities need no key set beforehand.
            this.Property(r => r.cde_id)
             .HasDatabaseGeneratedOption(
                 DatabaseGeneratedOption.Identity);
        }
    }
}
