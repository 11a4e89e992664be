/*
 * Maps ModeloDocFiscal to public.modelodocfiscal with a required description, a required active
 * flag and an optional mdf_sigla of up to 6 characters.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ModeloDocFiscalConfig : EntityTypeConfiguration<ModeloDocFiscal>
    {
        public ModeloDocFiscalConfig()
        {
            ToTable("modelodocfiscal", "public");

            HasKey(mf => mf.mdf_id);

            // The key is text of up to 10 characters and nothing here asks the database to
            // generate it, so each row's key must be set before the insert.
            Property(mf => mf.mdf_id)
                .HasMaxLength(10);

            Property(mf => mf.mdf_descricao)
                .IsRequired()
                .HasMaxLength(100);

            Property(mf => mf.mdf_ativa)
                .IsRequired();

            Property(mf => mf.mdf_sigla).HasMaxLength(6);
        }
    }
}
