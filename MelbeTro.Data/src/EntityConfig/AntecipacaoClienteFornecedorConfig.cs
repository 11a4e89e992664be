/*
 * Maps AntecipacaoClienteFornecedor to the antecipacaoclientefornecedor table in the public
 * schema. It has a database-generated key, and every other listed column is marked NOT NULL.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class AntecipacaoClienteFornecedorConfig : EntityTypeConfiguration<AntecipacaoClienteFornecedor>
    {
        public AntecipacaoClienteFornecedorConfig()
        {
            ToTable("antecipacaoclientefornecedor", "public");

            HasKey(a => a.acf_id);
            // IsRequired makes each of these columns NOT NULL in the generated schema, so a row
            // cannot be stored without them.
            Property(a => a.emp_id).IsRequired();
            Property(a => a.acf_entradasaida).IsRequired();
            Property(a => a.acf_datalancamento).IsRequired();
            Property(a => a.acf_valepresente).IsRequired();
            Property(a => a.acf_valor).IsRequired();
            Property(a => a.acf_estornado).IsRequired();
            // The database generates acf_id on insert, and EF reads it back after SaveChanges.
            Property(a => a.acf_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
