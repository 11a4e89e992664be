/*
 * Entity Framework mapping for PlanoItemPlano in table planoitemplano of schema public, keyed by
 * pip_id, with pip_ativo and pip_disponivel required. How the key is generated is left to EF
 * conventions.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class PlanoItemPlanoConfig : EntityTypeConfiguration<PlanoItemPlano>
    {
        public PlanoItemPlanoConfig()
        {
            ToTable("planoitemplano", "public");            
            HasKey(p => p.pip_id);
            Property(p => p.pip_ativo).IsRequired();
            Property(p => p.pip_disponivel).IsRequired();
        }
    }
}
