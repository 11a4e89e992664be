/*
 * Maps CteContratacaoFrete to ctecontratacaofrete in the public schema, with a database-generated
 * cfr_id key and a required cte_id on every row.
 */
#region

using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class CteContratacaoFreteConfig : EntityTypeConfiguration<CteContratacaoFrete>
    {
        public CteContratacaoFreteConfig()
        {
            ToTable("ctecontratacaofrete", "public");
            HasKey(n => n.cfr_id);
            // IsRequired makes cte_id a NOT NULL column and a validation check on save.
            Property(n => n.cte_id).IsRequired();
            Property(c => c.cfr_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
