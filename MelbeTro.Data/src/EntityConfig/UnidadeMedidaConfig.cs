/*
 * Maps UnidadeMedida to public.unidademedida, with a text key of at most 10 characters, a required
 * description of up to 100 characters and a required count of decimal places.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class UnidadeMedidaConfig : EntityTypeConfiguration<UnidadeMedida>
    {
        public UnidadeMedidaConfig()
        {
            this.ToTable("unidademedida", "public");
            this.HasKey(u => u.ump_id);
            this.Property(u => u.ump_id).HasMaxLength(10);
            this.Property(u => u.ump_descricao).IsRequired().HasMaxLength(100);
            this.Property(u => u.ump_casasdecimais).IsRequired();
        }
    }
}
