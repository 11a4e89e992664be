/*
 * Maps TributacaoPisCofins to public.tributacaopiscofins, which holds exit-side settings and
 * entry-side settings split by the pf and pj suffixes. The exit CST columns for PIS and COFINS are
 * required, while every entry CST column is optional. The rate and base-reduction columns get
 * fixed decimal precision, and the database generates pis_id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class TributacaoPisCofinsConfig : EntityTypeConfiguration<TributacaoPisCofins>
    {
        public TributacaoPisCofinsConfig()
        {
            this.ToTable("tributacaopiscofins", "public");
            this.HasKey(pc => pc.pis_id);
            this.Property(pc => pc.pis_descricao).IsRequired().HasMaxLength(50);
            this.Property(pc => pc.cpc_saidacstpis).IsRequired();
            // Precision 6 with scale 4 leaves two integer digits, so a rate can be at most
            // 99.9999.
            this.Property(pc => pc.pis_saidapercpis).HasPrecision(6, 4);
            this.Property(pc => pc.pis_saidaperccofins).HasPrecision(6, 4);
            // Base-reduction percentages use precision 8 and scale 4, which allows values up to
            // 9999.9999.
            this.Property(pc => pc.pis_saidapercredbcpis).HasPrecision(8, 4);
            this.Property(pc => pc.pis_saidapercredbccofins).HasPrecision(8, 4);
            
            //ENTRADA
            this.Property(pc => pc.pis_entradapercpispf).HasPrecision(6, 4);
            this.Property(pc => pc.pis_entradapercpispj).HasPrecision(6, 4);
            this.Property(pc => pc.pis_entradaperccofinspf).HasPrecision(6, 4);
            this.Property(pc => pc.pis_entradaperccofinspj).HasPrecision(6, 4);
            this.Property(pc => pc.pis_entradapercredbcpispj).HasPrecision(8, 4);
            this.Property(pc => pc.pis_entradapercredbccofinspj).HasPrecision(8, 4);
            this.Property(pc => pc.pis_entradapercredbcpispf).HasPrecision(8, 4);
            this.Property(pc => pc.pis_entradapercredbccofinspf).HasPrecision(8, 4);
            // Entry CST codes may be null, unlike the exit codes cpc_saidacstpis and
            // cpc_saidacstcofins, which are required.
            this.Property(pc => pc.cpc_entradacstpispf).IsOptional();
            this.Property(pc => pc.cpc_entradacstpispj).IsOptional();
            this.Property(pc => pc.cpc_saidacstcofins).IsRequired();
            this.Property(pc => pc.cpc_entradacstcofinspf).IsOptional();
            this.Property(pc => pc.cpc_entradacstcofinspj).IsOptional();
            this.Property(pc => pc.pis_ativo).IsRequired();
            this.Property(pc => pc.codigo_integracao).HasMaxLength(100);
            this.Property(pc => pc.pis_infoadicional).HasMaxLength(150);
            this.Property(pc => pc.pis_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
