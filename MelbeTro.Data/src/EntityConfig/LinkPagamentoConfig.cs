/*
 * Maps LinkPagamento to the linkpagamento table in the public schema through Entity Framework 6
 * fluent configuration: a database-generated key, three required columns, a unique index on
 * lip_nit and length caps on the remaining string columns.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class LinkPagamentoConfig : EntityTypeConfiguration<LinkPagamento>
    {
        public LinkPagamentoConfig()
        {
            this.ToTable("linkpagamento", "public");

            this.HasKey(e => e.lip_id);

            this.Property(e => e.lip_data).IsRequired();
            this.Property(e => e.lip_pedido).IsRequired();
            // lip_nit cannot be null and holds at most 64 characters. Its unique index
            // udx_linkpagamento_lip_nit makes the database reject a second row with the same
            // value. Order = 1 only places the column inside that index, which has just this one
            // column.
            this.Property(e => e.lip_nit).IsRequired().HasMaxLength(64)
                .HasColumnAnnotation("Index", new IndexAnnotation(new IndexAttribute("udx_linkpagamento_lip_nit") { IsUnique = true, Order = 1 }));
            this.Property(e => e.lip_nsu).HasMaxLength(12);
            this.Property(e => e.lip_nsuhost).HasMaxLength(20);
            this.Property(e => e.lip_nsuemissor).HasMaxLength(25);
            this.Property(e => e.lip_status).HasMaxLength(3);
            // Both receipt columns allow up to 5000 characters, the widest text columns in this
            // table.
            this.Property(e => e.lip_recibocliente).HasMaxLength(5000);
            this.Property(e => e.lip_reciboempresa).HasMaxLength(5000);
            this.Property(e => e.lip_autorizadora).HasMaxLength(10);
            this.Property(e => e.lip_tipopagamento).HasMaxLength(1);
            this.Property(e => e.lip_datapagamento).HasMaxLength(16);
            this.Property(e => e.lip_mensagem).HasMaxLength(1024);
            this.Property(e => e.lip_codigorespostaautorizadora).HasMaxLength(1024);
            this.Property(e => e.lip_rede).HasMaxLength(500);
            this.Property(e => e.lip_numeroautorizacao).HasMaxLength(150);
            this.Property(e => e.lip_tid).HasMaxLength(6);
            this.Property(e => e.lip_eci).HasMaxLength(6);
            this.Property(e => e.lip_bandeiraid).HasMaxLength(5);
            this.Property(e => e.lip_analisestatus).HasMaxLength(3);
            this.Property(e => e.lip_analisemensagem).HasMaxLength(30);
            this.Property(e => e.lip_bincartao).HasMaxLength(6);
            this.Property(e => e.lip_finalcartao).HasMaxLength(4);

            // The database assigns lip_id on insert, and Entity Framework writes the generated
            // value back to the entity after SaveChanges.
            this.Property(m => m.lip_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
