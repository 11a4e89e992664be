/*
 * Maps InstrucaoBoleto to table instrucaoboleto in schema public, keyed by the identity column
 * isp_id. The ban_id, isp_codigo and isp_descricao columns get length caps of 5, 3 and 150
 * characters, but none is marked required.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class InstrucaoBoletoConfig : EntityTypeConfiguration<InstrucaoBoleto>
    {
        public InstrucaoBoletoConfig()
        {
            ToTable("instrucaoboleto", "public");
            HasKey(i => i.isp_id);

            Property(i => i.ban_id).HasMaxLength(5);
            Property(i => i.isp_codigo).HasMaxLength(3);
            Property(i => i.isp_descricao).HasMaxLength(150);
            Property(i => i.isp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
