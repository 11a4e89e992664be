/*
 * Maps ProdutoDetalheFisico to table produtodetalhefisico in schema public. Its key pro_id is
 * supplied by the application, and the weight and dimension columns get fixed decimal precision.
 */
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ProdutoDetalheFisicoConfig : EntityTypeConfiguration<ProdutoDetalheFisico>
    {
        public ProdutoDetalheFisicoConfig()
        {
            //**********************************
            //Configurações para a entidade ProdutoDetalheFisico
            //**********************************
            this.ToTable("produtodetalhefisico", "public");
            this.HasKey(p => p.pro_id);

            // Weights use precision 18, scale 4: up to 14 integer digits and 4 decimals, for
            // example 12.3456.
            this.Property(p => p.pdf_pesobruto)
                .HasPrecision(18, 4);

            this.Property(p => p.pdf_pesoliquido)
                .HasPrecision(18, 4);

            // Height, width and length use precision 18, scale 1: up to 17 integer digits and a
            // single decimal, for example 150.5.
            this.Property(p => p.pdf_altura)
                .HasPrecision(18, 1);

            this.Property(p => p.pdf_largura)
                .HasPrecision(18, 1);

            this.Property(p => p.pdf_comprimento)
                .HasPrecision(18, 1);


            // With None, pro_id must be set before insert, and each pro_id value can appear in
            // only one row.
            this.Property(p => p.pro_id)
             .HasDatabaseGeneratedOption(
                 DatabaseGeneratedOption.None);

        }
    }
}
