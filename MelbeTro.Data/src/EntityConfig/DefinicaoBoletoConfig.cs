/*
 * Describes to Entity Framework how DefinicaoBoleto rows are stored in definicaoboleto under
 * schema public. The constructor runs once, when the configuration is added to the model builder.
 * Each chained call sets the nullability, string length or key generation of one column. Required
 * columns become NOT NULL, so a save with a required value missing fails validation before it
 * reaches the database, and length limits are checked the same way.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class DefinicaoBoletoConfig : EntityTypeConfiguration<DefinicaoBoleto>
    {
        public DefinicaoBoletoConfig()
        {
            ToTable("definicaoboleto", "public");
            HasKey(d => d.dbl_id);
                                    
            Property(d => d.fpg_id)
                             .IsRequired();

            // The three free-text message lines and the late-interest message each hold at most
            // 100 characters. None is required, so each may be null.
            Property(d => d.dbl_mensagem1)
                           .HasMaxLength(100);

            Property(d => d.dbl_mensagem2)
                           .HasMaxLength(100);

            Property(d => d.dbl_mensagem3)
                           .HasMaxLength(100);

            Property(d => d.dbl_mensagemmora)
                           .HasMaxLength(100);

            Property(d => d.dbl_tipojuromora)
                           .IsRequired();

            // A null in this column means no interest rate is set; the same holds for the other
            // optional numeric fields below.
            Property(d => d.dbl_percjuromora)
                           .IsOptional();
                           
            Property(d => d.dbl_formatonossonumero)
                           .IsRequired();

            // Agreement and contract numbers are required and limited to 20 characters each.
            Property(d => d.dbl_numeroconvenio)
                          .IsRequired()
                          .HasMaxLength(20);

            Property(d => d.dbl_numerocontrato)
                      .IsRequired()
                      .HasMaxLength(20);

            Property(d => d.dbl_formaemissao)
                      .IsRequired();

            Property(d => d.dbl_distribuicao)
                      .IsRequired();

            // A limit of 1 makes this a single-character required value.
            Property(d => d.dbl_aceite)
                        .IsRequired()
                        .HasMaxLength(1);

            Property(d => d.dbl_codigoprotesto)
                        .IsRequired();

            Property(d => d.dbl_diasparaprotestar)
                        .IsOptional();

            Property(d => d.dbl_valorminimoprotesto)
                        .IsOptional();
            
            Property(d => d.dbl_codigomulta)
                      .IsRequired();

            Property(d => d.dbl_diasaplicarmulta)
                      .IsRequired();

            Property(d => d.dbl_valormulta)
                      .IsRequired();

            Property(d => d.dbl_codigobaixa)
                      .IsRequired();

            Property(d => d.dbl_diasbaixa)
                      .IsOptional();

            Property(d => d.dbl_msglocalpagamento)
                      .IsRequired()
                      .HasMaxLength(100);

            // Both range bounds are required and limited to 30 characters.
            Property(d => d.dbl_nossonumeroinicial)
                      .IsRequired()
                      .HasMaxLength(30);

            Property(d => d.dbl_nossonumerofinal)
                      .IsRequired()
                      .HasMaxLength(30);

            // The remittance file name (50) and extension (10) are not required.
            Property(d => d.dbl_nomearquivoremessa)
                      .HasMaxLength(50);

            Property(d => d.dbl_extensaoarquivoremessa)
                      .HasMaxLength(10);

            Property(d => d.crt_id)
                      .IsRequired();

            Property(d => d.dbl_modeloimpressao)
                      .IsRequired();

            // The key is configured last but still applies. The database assigns dbl_id on insert
            // and EF reads it back into the entity, so callers leave it at its default value
            // before adding.
            Property(d => d.dbl_id)
                    .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);           
        }
    }
}
