/*
 * Maps ContratanteMdfe to table contratantemdfe in schema public. It is keyed by a
 * database-generated con_id, requires rod_id and con_cpfcnpj, and caps the lengths of the two
 * strings.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ContratanteMdfeConfig : EntityTypeConfiguration<ContratanteMdfe>
    {
        public ContratanteMdfeConfig()
        {
            //**********************************
            //Configurações para a entidade ContratanteMdfe
            //**********************************
            this.ToTable("contratantemdfe", "public");
            this.HasKey(e => e.con_id);

            this.Property(e => e.rod_id)
                .IsRequired();

            // Being required with a 14-character cap, con_cpfcnpj maps to a NOT NULL column of
            // length 14, and a null or longer value fails model validation when that is enabled.
            this.Property(e => e.con_cpfcnpj)
                .IsRequired()
                .HasMaxLength(14);

            // con_nome stays nullable; only its length is limited, to 100 characters.
            this.Property(e => e.con_nome)
                .HasMaxLength(100);

            this.Property(e => e.con_id)
                .HasDatabaseGeneratedOption(
                    DatabaseGeneratedOption.Identity);
        }
    }
}
