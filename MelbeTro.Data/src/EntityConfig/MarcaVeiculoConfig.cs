/*
 * Gives each vehicle brand a database-generated mav_id, a required description of up to 50
 * characters and a required active flag.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    /// <summary>
    /// Mapea a entidade MarcaVeiculo na tabela public.marcaveiculo.
    /// </summary>
    public class MarcaVeiculoConfig : EntityTypeConfiguration<MarcaVeiculo>
    {
        public MarcaVeiculoConfig()
        {
            ToTable("marcaveiculo", "public");
            HasKey(m => m.mav_id);
            // Descriptions longer than 50 characters exceed the column limit.
            Property(m => m.mav_descricao).IsRequired().HasMaxLength(50);
            Property(m => m.mav_ativa).IsRequired();
            Property(m => m.mav_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
