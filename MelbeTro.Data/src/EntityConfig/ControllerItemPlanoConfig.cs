/*
 * Maps ControllerItemPlano onto public.controlleritemplano, keyed by cip_id without an explicit
 * generation option, and requires cip_controller with at most 200 characters.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ControllerItemPlanoConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<ControllerItemPlano>
    {
        public ControllerItemPlanoConfig()
        {
            this.ToTable("controlleritemplano", "public");

            this.HasKey(ci => ci.cip_id);

            this.Property(ci => ci.cip_controller)
                .IsRequired()
                .HasMaxLength(200);
        }
    }
}
