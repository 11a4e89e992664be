/*
 * Maps FornecedorProduto onto public.fornecedorproduto and declares one composite unique index
 * over for_id, pro_id, fpr_codigo and prg_id. Each of the four properties carries an
 * IndexAttribute with the same name, and Entity Framework merges attributes that share a name into
 * a single index whose column order follows the Order values 1 to 4.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class FornecedorProdutoConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<FornecedorProduto>
    {
        public FornecedorProdutoConfig()
        {
            this.ToTable("fornecedorproduto", "public");

            this.HasKey(f => f.fpr_id);

            // The index name must match exactly on all four properties; a different spelling would
            // produce a separate index and change the uniqueness rule.
            this.Property(f => f.for_id)
                .IsRequired()
                .HasColumnAnnotation(
                    IndexAnnotation.AnnotationName,
                    new IndexAnnotation(new IndexAttribute("udx_FornecedorProduto_for_id_pro_id_fpr_codigo_prg_id")
                    { IsUnique = true, Order = 1 }));

            this.Property(f => f.pro_id)
                .IsRequired()
                .HasColumnAnnotation(
                    IndexAnnotation.AnnotationName,
                    new IndexAnnotation(new IndexAttribute("udx_FornecedorProduto_for_id_pro_id_fpr_codigo_prg_id")
                    { IsUnique = true, Order = 2 }));

            this.Property(f => f.fpr_codigo).HasMaxLength(60).IsRequired()
                .HasColumnAnnotation(
                    IndexAnnotation.AnnotationName,
                    new IndexAnnotation(new IndexAttribute("udx_FornecedorProduto_for_id_pro_id_fpr_codigo_prg_id")
                    { IsUnique = true, Order = 3 }));


            this.Property(f => f.fpr_descricao).HasMaxLength(130);


            // prg_id is not marked required, so the fourth index column may hold null, unlike the
            // other three.
            this.Property(f => f.prg_id)
                .HasColumnAnnotation(
                    IndexAnnotation.AnnotationName,
                    new IndexAnnotation(new IndexAttribute("udx_FornecedorProduto_for_id_pro_id_fpr_codigo_prg_id")
                    { IsUnique = true, Order = 4 }));


            this.Property(f => f.fpr_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
