/*
 * Maps ClienteRestricao to the clienterestricao table and links each restriction to two Usuario
 * rows: the required usu_id, and the optional usu_idbaixa that sits alongside clr_motivobaixa and
 * clr_databaixa. Type, level, start date and active flag are not null, while usu_idbaixa and
 * clr_databaixa may stay null.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class ClienteRestricaoConfig : EntityTypeConfiguration<ClienteRestricao>
    {
        public ClienteRestricaoConfig()
            : base()
        {
            ToTable("clienterestricao", "public");

            HasKey(n => n.clr_id);

            Property(m => m.clr_tipo)
                .IsRequired();

            Property(m => m.clr_nivel)
                .IsRequired();

            Property(m => m.clr_datainicio)
                .IsRequired();

            Property(m => m.clr_ativo)
                .IsRequired();

            Property(m => m.clr_observacao)
                .HasMaxLength(2000);

            Property(m => m.clr_motivobaixa)
                .HasMaxLength(200);

            Property(m => m.usu_idbaixa)
                .IsOptional();

            Property(m => m.clr_databaixa)
                .IsOptional();

            //AUTO-INCREMENT
            Property(n => n.clr_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // Cascade delete is off for both user links, so deleting a referenced Usuario is
            // refused by the foreign key and the restrictions are not removed. The separate
            // WithMany collections keep the two relationships to the same table apart.
            HasRequired(m => m.Usuario).WithMany(u => u.ClienteRestricao).HasForeignKey(m => m.usu_id).WillCascadeOnDelete(false);
            // HasOptional here matches the optional usu_idbaixa column, so check the migration
            // when changing either.
            HasOptional(m => m.UsuarioBaixa).WithMany(u => u.ClienteRestricaoBaixa).HasForeignKey(m => m.usu_idbaixa).WillCascadeOnDelete(false);

        }
    }
}
