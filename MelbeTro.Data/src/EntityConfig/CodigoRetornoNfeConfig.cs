/*
 * Maps CodigoRetornoNfe onto public.codigoretornonfe, keyed by crn_codigo with no explicit
 * generation option, and requires crn_motivo of at most 200 characters.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class CodigoRetornoNfeConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<CodigoRetornoNfe>
    {

        public CodigoRetornoNfeConfig()
        {
            this.ToTable("codigoretornonfe", "public");

            this.HasKey(c => c.crn_codigo);

            this.Property(c => c.crn_motivo)
                .IsRequired()
                .HasMaxLength(200);
        }

    }
}
