/*
 * Maps operation-to-CFOP rows to public.operacaocfop, keyed by a generated opc_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class OperacaoCfopConfig : EntityTypeConfiguration<OperacaoCfop>
    {
        public OperacaoCfopConfig()
        {
            ToTable("operacaocfop", "public");
            HasKey(o => o.opc_id);

            // Destination, category and the active flag cannot be null.
            Property(o => o.opc_destinooperacao).IsRequired();
            Property(o => o.opc_categoria).IsRequired();
            Property(o => o.opc_ativo).IsRequired();

            Property(o => o.opc_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
