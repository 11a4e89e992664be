/*
 * Maps the ArmazemEstoque entity onto the public.armazemestoque table with Entity Framework fluent
 * rules, which set column lengths, NOT NULL columns and a key generated by the database.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ArmazemEstoqueConfig : EntityTypeConfiguration<ArmazemEstoque>
    {
        public ArmazemEstoqueConfig()
        {
            ToTable("armazemestoque", "public");
            HasKey(a => a.aes_id);

            Property(a => a.aes_descricao).HasMaxLength(80).IsRequired();
            Property(a => a.aes_endereco).HasMaxLength(150).IsRequired();
            Property(a => a.aes_bairro).HasMaxLength(120).IsRequired();
            // aes_numero has a length cap but no IsRequired, so the column stays nullable.
            Property(a => a.aes_numero).HasMaxLength(20);
            Property(a => a.aes_ativo).IsRequired();

            Property(a => a.aes_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
