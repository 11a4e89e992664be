/*
 * Maps equipment types to public.tipoequipamento. Each type has a required description of up to
 * 150 characters and a required flag, teq_exigeidentificacao.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TipoEquipamentoConfig : EntityTypeConfiguration<TipoEquipamento>
    {
        public TipoEquipamentoConfig()
        {
            ToTable("tipoequipamento", "public");
            HasKey(to => to.teq_id);
            Property(to => to.teq_descricao).IsRequired().HasMaxLength(150);
            Property(to => to.teq_exigeidentificacao).IsRequired();
            // The database assigns teq_id on insert.
            Property(tc => tc.teq_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
