/*
 * Maps TabelaRetencao onto table public.tabelaretencao for Entity Framework, with tar_id as key
 * and emp_id, retention type and description required.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TabelaRecentaoConfig : EntityTypeConfiguration<TabelaRetencao>
    {
        public TabelaRecentaoConfig()
        {
            this.ToTable("tabelaretencao", "public");

            this.HasKey(f => f.tar_id);

            this.Property(f => f.emp_id)
                .IsRequired();

            // Precision 7, scale 4 gives three integer digits and four decimals: at most 999.9999,
            // so 12.5 is stored as 12.5000; null is allowed.
            this.Property(f => f.tar_percentuaretencao)
                .IsOptional()
                .HasPrecision(7, 4);
            
            this.Property(f => f.tar_tiporetencao)
               .IsRequired();

            this.Property(f => f.tar_descricao)
               .IsRequired()
               .HasMaxLength(50);

        }

    }
}
