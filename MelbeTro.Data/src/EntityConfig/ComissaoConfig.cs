/*
 * Maps Comissao onto public.comissao with a database-generated com_id key, requires loc_id, ntf_id
 * and ven_id, and fixes the precision of the two decimal columns.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ComissaoConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Comissao>
    {

        public ComissaoConfig()
        {
            this.ToTable("comissao", "public");

            this.HasKey(c => c.com_id);

            this.Property(c => c.loc_id)
                .IsRequired();

            this.Property(c => c.ntf_id)
                .IsRequired();

            this.Property(c => c.ven_id)
                .IsRequired();

            // Precision 16, scale 6 gives ten integer digits and six decimals, and the same
            // setting is used for com_valorcomissao below.
            this.Property(c => c.com_bccomissao)
                .HasPrecision(16, 6);

            this.Property(c => c.com_valorcomissao)
                .HasPrecision(16, 6);

            this.Property(c => c.com_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }

    }
}
