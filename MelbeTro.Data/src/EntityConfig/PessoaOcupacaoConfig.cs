/*
 * Entity Framework mapping that stores PessoaOcupacao in table pessoaocupacao of schema public,
 * keyed by poc_id, with poc_principal marked required.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class PessoaOcupacaoConfig : EntityTypeConfiguration<PessoaOcupacao>
    {
        public PessoaOcupacaoConfig()
        {
            ToTable("pessoaocupacao", "public");
            HasKey(po => po.poc_id);
            Property(po => po.poc_principal).IsRequired();
            // The database generates poc_id on insert.
            Property(po => po.poc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
