/*
 * Maps ContaCorrente onto public.contacorrente with sized text columns for bank, agency and
 * manager details and two amounts at two decimal places. The e-mail and CEP value objects are each
 * flattened into a single column. A many-to-many link to users goes through the
 * contacorrente_usuario join table, which EF maintains without an entity class of its own.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ContaCorrenteConfig : EntityTypeConfiguration<ContaCorrente>
    {
        public ContaCorrenteConfig()
        {
            ToTable("contacorrente", "public");

            HasKey(c => c.ctc_id);

            Property(c => c.tcc_id)
                .IsRequired();

            Property(c => c.ban_id)
                .HasMaxLength(5);

            // IsOptional makes loc_id a nullable column, so an account can be saved without it.
            Property(c => c.loc_id)
                .IsOptional();

            Property(c => c.ctc_numeroconta)
                .HasMaxLength(20);

            Property(c => c.ctc_digitoverificadorconta)
                .HasMaxLength(5);

            Property(c => c.ctc_numeroagencia)
                .HasMaxLength(20);

            Property(c => c.ctc_digitoverificadoragencia)
                .HasMaxLength(5);

            Property(c => c.ctc_descricao)
                .IsRequired()
                .HasMaxLength(100);

            // Precision 15, scale 2 leaves 13 digits before the point, so the largest value is
            // 9999999999999.99; ctc_limitecredito below has the same range.
            Property(c => c.ctc_saldoinicial)
                .HasPrecision(15, 2);

            Property(c => c.ctc_datasaldoinicial);

            Property(c => c.ctc_limitecredito)
                .HasPrecision(15, 2);

            Property(c => c.ctc_observacoes)
                .HasMaxLength(500);

            Property(c => c.ctc_gerenteconta)
                .HasMaxLength(150);

            Property(c => c.ctc_fonegerente)
                .HasMaxLength(20);

            // Mapping through the value object's Endereco member with an explicit name stores it
            // in one column called ctc_emailgerente instead of EF's default compound name; 254
            // characters is the longest valid e-mail address.
            Property(c => c.ctc_emailgerente.Endereco)
                .HasMaxLength(254)
                .HasColumnName("ctc_emailgerente");

            Property(c => c.ctc_enderecoagencia)
                .HasMaxLength(250);

            Property(c => c.ctc_nroagencia)
                .HasMaxLength(10);

            Property(c => c.ctc_bairroagencia)
                .HasMaxLength(150);

            Property(c => c.ctc_complementoagencia)
                .HasMaxLength(150);

            Property(c => c.ctc_ufagencia)
                .HasMaxLength(2);

            Property(c => c.ctc_cidadeagencia)
                .HasMaxLength(150);

            // Same flattening for the CEP value object: CodigoCep lands in column ctc_cepagencia,
            // eight characters, enough for a CEP written without its hyphen.
            Property(c => c.ctc_cepagencia.CodigoCep)
                .HasMaxLength(8)
                .HasColumnName("ctc_cepagencia");

            Property(c => c.ctc_ativo)
                .IsRequired();

            Property(c => c.ctc_operacaoconta)
                .HasMaxLength(3);

            Property(c => c.codigo_integracao)
                .HasMaxLength(100);

            // Esta diretiva deve ser reservada para todas as  colunas tipo Autoincremento
            // para validar na gravação caso não seja inserido nenhum dado nesta coluna.
            Property(c => c.ctc_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // EF inserts and deletes contacorrente_usuario rows as users are added to or removed
            // from UsuariosVisualizacaoSaldo. MapLeftKey names the column pointing back at this
            // account (ctc_id) and MapRightKey the one pointing at the user (usu_id). Swapping
            // them would point each key at the wrong table.
            HasMany(c => c.UsuariosVisualizacaoSaldo)
                .WithMany(u => u.ContasCorrentes)
                .Map(uc =>
                {
                    uc.MapLeftKey("ctc_id");
                    uc.MapRightKey("usu_id");
                    uc.ToTable("contacorrente_usuario", "public");
                });

        }
    }
}
