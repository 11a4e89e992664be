using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    /// <summary>
    /// Stock balance of a product (and grade) per branch, warehouse and sector.
    /// </summary>
    public class EstoqueSaldoConfig : EntityTypeConfiguration<EstoqueSaldo>
    {
        public EstoqueSaldoConfig()
        {
            ToTable("estoquesaldo", "public");

            HasKey(e => e.ess_id);
            Property(e => e.ess_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
