/*
 * Maps EnquadramentoIpi to table enquadramentoipi in schema public. It is keyed by a code of up to
 * three characters and holds a required description of up to 400 characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class EnquadramentoIpiConfig : EntityTypeConfiguration<EnquadramentoIpi>
    {
        public EnquadramentoIpiConfig()
        {
            ToTable("enquadramentoipi", "public");
            HasKey(e => e.cei_id);

            Property(e => e.cei_id).HasMaxLength(3);
            Property(e => e.cei_descricao).HasMaxLength(400).IsRequired();            
        }
    }
}
