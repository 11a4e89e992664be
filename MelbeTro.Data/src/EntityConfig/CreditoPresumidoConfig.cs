/*
 * Maps CreditoPresumido to public.creditopresumido, keyed on cpr_id, and limits cpr_descricao to
 * 500 characters.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CreditoPresumidoConfig : EntityTypeConfiguration<CreditoPresumido>
    {
        public CreditoPresumidoConfig()
        {
            ToTable("creditopresumido", "public");
            // No generation option is set here for cpr_id, so it follows Entity Framework's key
            // conventions.
            HasKey(c => c.cpr_id);

            Property(c => c.cpr_descricao)
                .HasMaxLength(500);
        }
    }
}
