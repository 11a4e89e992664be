/*
 * Maps Cte to table cte in schema public, keyed by a database-generated cte_id. It requires
 * ntf_id, caps cte_ciot at 12 characters and configures three required many-to-one links to
 * cities.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class CteConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Cte>
    {
        public CteConfig()
        {
            //**********************************
            //Configurações para a entidade Cte
            //**********************************

            this.ToTable("cte", "public");
            this.HasKey(n => n.cte_id);

            this.Property(n => n.ntf_id)
                .IsRequired();

            this.Property(n => n.cte_ciot)
                .HasMaxLength(12);

            // Each of the three navigations gets its own explicit foreign key property, so
            // cid_id_munenvio, cid_id_muninicial and cid_id_munfinal stay separate relationships.
            // Each must be non-null. WithMany() with no argument means the city side exposes no
            // collection back to Cte.
            this.HasRequired(d => d.cidadeEnvio).WithMany().HasForeignKey(i => i.cid_id_munenvio);
            this.HasRequired(d => d.cidadeInicial).WithMany().HasForeignKey(i => i.cid_id_muninicial);
            this.HasRequired(d => d.cidadeFinal).WithMany().HasForeignKey(i => i.cid_id_munfinal);

            this.Property(c => c.cte_id)
             .HasDatabaseGeneratedOption(
                 System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

        }
    }
}
