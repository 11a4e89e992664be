/*
 * Maps the SetorEstoque entity to public.setorestoque with an identity key, a required aes_id and
 * a required description of at most 60 characters.
 */
namespace MelbeTro.Data.EntityConfig
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using MelbeTro.Domain.Entities;

    public class SetorEstoqueConfig : EntityTypeConfiguration<SetorEstoque>
    {
        public SetorEstoqueConfig()
        {
            ToTable("setorestoque", "public");

            HasKey(s => s.ses_id);

            Property(s => s.aes_id).IsRequired();
            // Call order does not matter here, because HasMaxLength and IsRequired both set facets
            // of the same property.
            Property(s => s.ses_descricao).HasMaxLength(60).IsRequired();
            Property(s => s.ses_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
