/*
 * Maps MovimentoContaCorrente to public.movimentocontacorrente. It defines one composite index
 * over mcc_entradasaida and ctc_id, plus single-column indexes on mcc_datahora and mcc_estornado.
 * Each row needs loc_id, a date-time, a value, mcc_entradasaida and mcc_estornado, and it may
 * point to a Recibo.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.Infrastructure.Annotations;


namespace MelbeTro.Data.EntityConfig
{
    public class MovimentoContaCorrenteConfig : EntityTypeConfiguration<MovimentoContaCorrente>
    {
        public MovimentoContaCorrenteConfig()
        {
            ToTable("movimentocontacorrente", "public");

            HasKey(m => m.mcc_id);

            // ctc_id shares the index name IX_mcc_entradasaida_ctc_id with mcc_entradasaida below,
            // so the two form one index with mcc_entradasaida first (Order 1) and ctc_id second
            // (Order 2). The name must match exactly in both places, or two separate indexes
            // result.
            Property(m => m.ctc_id)
                .HasColumnAnnotation(IndexAnnotation.AnnotationName, new IndexAnnotation(new[] { new IndexAttribute("IX_mcc_entradasaida_ctc_id") { Order = 2 } }));

            Property(m => m.loc_id)
                .IsRequired();
                

            Property(m => m.mcc_datahora)
                .IsRequired()
                .HasColumnAnnotation(
                    IndexAnnotation.AnnotationName, new IndexAnnotation(
                        new IndexAttribute("idx_mcc_dataHora")));
            Property(m => m.mcc_valor)
                .IsRequired();
            Property(m => m.mcc_complemento)
                .HasMaxLength(200);
            Property(m => m.mcc_entradasaida).IsRequired()
                .HasColumnAnnotation(IndexAnnotation.AnnotationName, new IndexAnnotation(new[] { new IndexAttribute("IX_mcc_entradasaida_ctc_id") { Order = 1 } }));
            Property(m => m.mcc_numerodocumento)
                .HasMaxLength(30);
            Property(m => m.mcc_estornado)
                .IsRequired();

            Property(m => m.mcc_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // This second call on mcc_estornado adds to the settings made earlier, so the column
            // stays required and also gets idx_mcc_estornado.
            Property(m => m.mcc_estornado)
                .HasColumnAnnotation(IndexAnnotation.AnnotationName, new IndexAnnotation(
                    new IndexAttribute("idx_mcc_estornado")));

            // rec_id is a nullable foreign key to Recibo with no collection on the Recibo side,
            // and deleting a Recibo does not cascade to these rows.
            HasOptional(r => r.Recibo)
                  .WithMany()
                  .HasForeignKey(f => f.rec_id)
                  .WillCascadeOnDelete(false);
        }
    }
}
