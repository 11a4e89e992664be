/*
 * Maps the GrupoRelatorioJasper entity to the gruporelatoriojasper table in the public schema,
 * with a grj_id key that the database generates and a required description.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class GrupoRelatorioJasperConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<GrupoRelatorioJasper>
    {
        public GrupoRelatorioJasperConfig()
        {
            this.ToTable("gruporelatoriojasper", "public");
            //chave primária
            this.HasKey(g => g.grj_id);

            //campos
            this.Property(g => g.grj_descricao).IsRequired().HasMaxLength(50);

            //identity
            this.Property(r => r.grj_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }
    }
}
