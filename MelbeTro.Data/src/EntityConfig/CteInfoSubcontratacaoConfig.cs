/*
 * Maps CteInfoSubcontratacao to cteinfosubcontratacao, keyed by a database-generated cis_id with a
 * required cte_id. It caps the key at 44 characters, the document number at 14 and the model at 2,
 * and stores cis_valor with two decimals.
 */
#region

using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class CteInfoSubcontratacaoConfig : EntityTypeConfiguration<CteInfoSubcontratacao>
    {
        public CteInfoSubcontratacaoConfig()
        {
            ToTable("cteinfosubcontratacao", "public");
            HasKey(n => n.cis_id);
            Property(n => n.cte_id).IsRequired();
            Property(n => n.cis_chctesubcontratacao).HasMaxLength(44);
            Property(n => n.cis_cnpjcpf).HasMaxLength(14);
            // Only two characters fit here, so a longer model value is rejected on save.
            Property(n => n.cis_modelo).HasMaxLength(2);
            Property(n => n.cis_valor).HasPrecision(16, 2);
            Property(n => n.cis_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
