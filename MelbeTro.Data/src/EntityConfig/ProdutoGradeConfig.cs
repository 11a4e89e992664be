/*
 * Maps ProdutoGrade rows to produtograde, ties each one to a required Produto through pro_id, and
 * links it many-to-many with ModalidadeGrade through the produto_modalidadegrade join table.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;
namespace MelbeTro.Data.EntityConfig
{
   public  class ProdutoGradeConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<ProdutoGrade>
    {
       public ProdutoGradeConfig()
       {
           this.ToTable("produtograde", "public");
           this.HasKey(pg => pg.prg_id);
           this.Property(p => p.pro_id).IsRequired();
           this.Property(pg => pg.prg_ean).HasMaxLength(20).IsRequired();
           this.Property(pg => pg.prg_codigoetiqueta).HasMaxLength(20);
           // Identity
           this.Property(pg => pg.prg_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
           //propriedade de navegação
           //Muitos para Muitos com ModalidadeGrade

           this.HasMany(mg => mg.ModalidadesGrades)
               .WithMany(pg => pg.ProdutosGrades)
               .Map(ul =>
               {
                   // The left key prg_id refers to this ProdutoGrade and the right key mgp_id to
                   // the ModalidadeGrade, so swapping them would put the ids into the wrong
                   // join-table columns.
                   ul.MapLeftKey("prg_id");
                   ul.MapRightKey("mgp_id");
                   ul.ToTable("produto_modalidadegrade", "public");
               });

           // Cascade delete is on, so deleting a Produto also deletes its ProdutoGrade rows.
           this.HasRequired(r => r.Produto)
            .WithMany(s => s.ProdutosGrades)
            .HasForeignKey(f => f.pro_id)
            .WillCascadeOnDelete(true);

       }

    }
}
