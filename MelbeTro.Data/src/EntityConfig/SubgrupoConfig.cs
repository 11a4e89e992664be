/*
 * Maps the Subgrupo entity to public.subgrupo with an identity key, a required name of at most 80
 * characters, a required active flag, an optional integration code and a maximum discount.
 */
namespace MelbeTro.Data.EntityConfig
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using MelbeTro.Domain.Entities;

    public class SubgrupoConfig : EntityTypeConfiguration<Subgrupo>
    {
        public SubgrupoConfig()
        {
            ToTable("subgrupo", "public");

            HasKey(s => s.sgp_id);

            Property(s => s.sgp_nome).IsRequired().HasMaxLength(80);
            Property(s => s.sgp_ativo).IsRequired();
            Property(s => s.codigo_integracao).HasMaxLength(100);
            // Precision 5 with scale 2 leaves three integer digits, so the largest discount stored
            // is 999.99.
            Property(s => s.sgp_descontomaximo).HasPrecision(5, 2);
            Property(s => s.sgp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
