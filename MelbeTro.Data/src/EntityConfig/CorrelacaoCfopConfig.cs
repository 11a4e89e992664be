/*
 * Maps CorrelacaoCfop onto public.correlacaocfop. Each row pairs a required entry CFOP with a
 * required exit CFOP of up to five characters, plus an optional loc_id and a database-generated
 * key.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class CorrelacaoCfopConfig : EntityTypeConfiguration<CorrelacaoCfop>
    {
        public CorrelacaoCfopConfig()
        {
            ToTable("correlacaocfop", "public");

            HasKey(b => b.crr_id);

            Property(b => b.cfop_entrada)
                .IsRequired()
                .HasMaxLength(5);

            Property(b => b.cfop_saida)
                .IsRequired()
                .HasMaxLength(5);
            
            // Nullable, so a pair can be stored without loc_id.
            Property(b => b.loc_id)
                .IsOptional();

            Property(b => b.crr_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            
        }
    }
}
