/*
 * Maps ModeloEtiqueta onto public.modeloetiqueta with a generated met_id key. Every configured
 * column is required, including emp_id, met_colunas and met_quantidadecaracteresdescricaoproduto,
 * with met_comando capped at 8000 characters and met_descricao at 255, so a label model cannot be
 * saved without all of them.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ModeloEtiquetaConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<ModeloEtiqueta>
    {

        public ModeloEtiquetaConfig()
        {
            this.ToTable("modeloetiqueta", "public");

            this.HasKey(m => m.met_id);

            this.Property(m => m.emp_id)
                .IsRequired();

            this.Property(m => m.met_colunas)
                .IsRequired();

            this.Property(m => m.met_comando)
                .HasMaxLength(8000)
                .IsRequired();

            this.Property(m => m.met_descricao)
                .HasMaxLength(255)
                .IsRequired();

            this.Property(m => m.met_quantidadecaracteresdescricaoproduto)
                .IsRequired();

            this.Property(m => m.met_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }

    }
}
