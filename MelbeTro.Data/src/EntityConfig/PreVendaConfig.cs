/*
 * Maps PreVenda onto public.prevenda. It requires pre_datainclusao and pre_numero and
 * length-limits the text fields ending in dest. It also flattens two complex-type members,
 * pre_cepdest and pre_iedest, into explicitly named columns of the same table.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class PreVendaConfig : EntityTypeConfiguration<PreVenda>
    {
        public PreVendaConfig()
        {
            this.ToTable("prevenda", "public");

            this.HasKey(p => p.pre_id);

            this.Property(p => p.pre_datainclusao).IsRequired();

            this.Property(p => p.pre_nomedest).HasMaxLength(100);

            // Up to 14 characters, the same limit as pre_telefonedest.
            this.Property(p => p.pre_cnpjcpfdest).HasMaxLength(14);

            this.Property(n => n.pre_numero).IsRequired();

            this.Property(n => n.pre_logradourodest).HasMaxLength(60); ;

            this.Property(n => n.pre_numeroenderecodest).HasMaxLength(60);

            this.Property(n => n.pre_complementodest).HasMaxLength(60);

            this.Property(n => n.pre_bairrodest).HasMaxLength(60);

            this.Property(n => n.pre_municipiodest).HasMaxLength(60);

            // pre_ufdest holds at most 2 characters.
            this.Property(n => n.pre_ufdest).HasMaxLength(2);

            // pre_cepdest is a complex type. Without HasColumnName, EF's default naming would
            // store CodigoCep in pre_cepdest_CodigoCep, so this keeps the value in a column named
            // pre_cepdest, limited to 8 characters.
            this.Property(n => n.pre_cepdest.CodigoCep)
                .HasColumnName("pre_cepdest")
                .HasMaxLength(8);

            this.Property(n => n.pre_paisdest).HasMaxLength(60);

            this.Property(n => n.pre_telefonedest).HasMaxLength(14);

            // The inscription number goes to column pre_iedest, up to 18 characters. Its UfEstado
            // member goes to a second column of the same row on the next statement.
            this.Property(n => n.pre_iedest.NumeroInscricaoEstadual)
                .HasColumnName("pre_iedest")
                .HasMaxLength(18);

            // Naming this column explicitly keeps it beside pre_iedest instead of using EF's
            // default complex-type naming.
            this.Property(n => n.pre_iedest.UfEstado).HasColumnName("pre_iedest_ufestado"); ;

            this.Property(p => p.pre_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
