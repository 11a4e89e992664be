/*
 * Maps ModalRodoviarioMdfe to table modalrodoviariomdfe in schema public. It is keyed by a
 * database-generated rod_id, requires mdf_id and vei_id, and limits three optional strings.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ModalRodoviarioMdfeConfig : EntityTypeConfiguration<ModalRodoviarioMdfe>
    {
        public ModalRodoviarioMdfeConfig()
        {
            //**********************************
            //Configurações para a entidade ModalRodoviarioMdfe
            //**********************************
            this.ToTable("modalrodoviariomdfe", "public");
            this.HasKey(e => e.rod_id);

            // The ContratanteMdfe, MotoristasMdfe and ReboqueModalRodoviario mappings each require
            // a property also named rod_id; no relationship between them is configured in these
            // classes.
            this.Property(e => e.mdf_id)
                .IsRequired();

            this.Property(e => e.vei_id)
                .IsRequired();

            // rod_rntrc, rod_ciot and rod_cpfcnpjciot stay nullable, capped at 8, 12 and 14
            // characters.
            this.Property(e => e.rod_rntrc)
                .HasMaxLength(8);

            this.Property(e => e.rod_ciot)
                .HasMaxLength(12);

            this.Property(e => e.rod_cpfcnpjciot)
                .HasMaxLength(14);

            this.Property(e => e.rod_id)
                .HasDatabaseGeneratedOption(
                    DatabaseGeneratedOption.Identity);

        }
    }
}
