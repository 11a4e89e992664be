/*
 * Maps NotaFiscal to table notafiscal in schema public with identity key ntf_id, which the
 * database fills in on insert. Columns such as loc_id, ntf_status, ntf_dataemissao and ntf_numero
 * are NOT NULL. The destination columns ending in dest get length limits but stay nullable unless
 * their CLR type forbids null. Four members are complex types whose inner properties are given
 * plain column names, so the table holds flat values instead of EF's default Owner_Property names.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class NotaFiscalConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<NotaFiscal>
    {
        public NotaFiscalConfig()
        {
            this.ToTable("notafiscal", "public");

            // Primary Key
            this.HasKey(n => n.ntf_id);

            // Properties
            this.Property(n => n.loc_id).IsRequired();
            this.Property(n => n.ntf_status).IsRequired();
            this.Property(n => n.ntf_ambiente).IsRequired();
            this.Property(n => n.ntf_dataemissao).IsRequired();
            this.Property(n => n.ntf_datainclusao).IsRequired();
            this.Property(n => n.ntf_dhsaient);
            this.Property(n => n.ntf_tipooperacao).IsRequired();
            this.Property(n => n.ntf_numero).IsRequired();
            this.Property(n => n.ntf_chavenfe).HasMaxLength(50);
            this.Property(n => n.ntf_identificadordestino).IsRequired();
            this.Property(n => n.ntf_tipoemissao).IsRequired();
            this.Property(n => n.ntf_cnpjcpfdest).HasMaxLength(14);
            this.Property(n => n.ntf_idestrangeirodest).HasMaxLength(20);
            this.Property(n => n.ntf_nomedest).HasMaxLength(100);
            this.Property(n => n.ntf_logradourodest).HasMaxLength(60);
            this.Property(n => n.ntf_numeroenderecodest).HasMaxLength(60);
            this.Property(n => n.ntf_complementodest).HasMaxLength(60);
            this.Property(n => n.ntf_bairrodest).HasMaxLength(60);
            this.Property(n => n.ntf_municipiodest).HasMaxLength(60);
            this.Property(n => n.ntf_ufdest).HasMaxLength(2);
            this.Property(n => n.ntf_cepdest.CodigoCep).HasColumnName("ntf_cepdest").HasMaxLength(8);
            this.Property(n => n.ntf_paisdest).HasMaxLength(60);
            this.Property(n => n.ntf_telefonedest).HasMaxLength(14);
            // ntf_iedest maps two inner properties, NumeroInscricaoEstadual to ntf_iedest and
            // UfEstado to ntf_iedest_ufestado, so both values of one complex object sit side by
            // side in this row.
            this.Property(n => n.ntf_iedest.NumeroInscricaoEstadual).HasColumnName("ntf_iedest").HasMaxLength(18);
            this.Property(n => n.ntf_iedest.UfEstado).HasColumnName("ntf_iedest_ufestado");
            this.Property(n => n.ntf_protocolonfe).HasMaxLength(17);
            this.Property(n => n.ntf_inscsuframadest).HasMaxLength(9);
            this.Property(n => n.ntf_inscmunicipaldest).HasMaxLength(15);
            // The 254-character limit applies to the Endereco value stored in column
            // ntf_emaildest, and a longer value is rejected on save.
            this.Property(c => c.ntf_emaildest.Endereco).HasMaxLength(254).HasColumnName("ntf_emaildest");
            this.Property(n => n.ntf_modalidadefrete);
            this.Property(n => n.ntf_infadicionalfisco).HasMaxLength(2000);
            this.Property(n => n.ntf_infcomplementar).HasMaxLength(5000);
            // IsOptional makes ntf_guid nullable, so a row may be saved without it.
            this.Property(n => n.ntf_guid).IsOptional();
            this.Property(n => n.ntf_indicadorpresenca).IsRequired();
            this.Property(n => n.ntf_consumidorfinal).IsRequired();

            this.Property(n => n.ntf_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }
    }
}
