/*
 * Maps VeiculoCliente to public.veiculocliente with a database-generated vec_id key. Each row
 * requires cli_id, vec_descricao (up to 100 characters), vec_ativo and vec_datacadastro. The
 * remaining text columns get only length caps here.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class VeiculoClienteConfig : EntityTypeConfiguration<VeiculoCliente>
    {
        public VeiculoClienteConfig()
        {
            ToTable("veiculocliente", "public");
            HasKey(v => v.vec_id);

            Property(v => v.cli_id).IsRequired();
            Property(v => v.vec_descricao).IsRequired().HasMaxLength(100);
            Property(v => v.vec_modelo).HasMaxLength(30);
            // vec_placa holds at most seven characters.
            Property(v => v.vec_placa).HasMaxLength(7);
            Property(v => v.vec_cor).HasMaxLength(30);
            Property(v => v.vec_chassi).HasMaxLength(30);
            Property(v => v.vec_renavam).HasMaxLength(15);
            // Both year columns are capped at four characters, which fits a value such as "2021".
            Property(v => v.vec_anomodelo).HasMaxLength(4);
            Property(v => v.vec_anofabricacao).HasMaxLength(4);

            Property(v => v.vec_ativo).IsRequired();
            Property(v => v.vec_datacadastro).IsRequired();

            Property(v => v.vec_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
