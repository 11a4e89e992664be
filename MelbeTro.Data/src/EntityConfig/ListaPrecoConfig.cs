/*
 * Maps ListaPreco to table listapreco in schema public, with the identity key ltp_id, a required
 * name of up to 50 characters and required principal and ativa flags. It then sets up two
 * many-to-many links, to Vendedor and to Cliente, each stored in its own join table.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ListaPrecoConfig : EntityTypeConfiguration<ListaPreco>
    {
        public ListaPrecoConfig()
        {
            ToTable("listapreco", "public");
            HasKey(l => l.ltp_id);

            Property(l => l.emp_id).IsRequired();
            Property(l => l.ltp_nome).IsRequired().HasMaxLength(50);
            Property(l => l.ltp_principal).IsRequired();
            Property(l => l.ltp_ativa).IsRequired();
            Property(l => l.codigo_integracao).HasMaxLength(100);
            Property(l => l.ltp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            //vendedor
            HasMany(l => l.Vendedor).WithMany(v => v.ListaPreco)
                .Map(lv =>
                {
                    // The left key points to this entity and the right key to Vendedor, so each
                    // row of listapreco_vendedor pairs one ltp_id with one ven_id.
                    lv.MapLeftKey("ltp_id");
                    lv.MapRightKey("ven_id");
                    lv.ToTable("listapreco_vendedor", "public");
                });

            //cliente
            HasMany(l => l.Cliente).WithMany(c => c.ListaPreco)
                .Map(lv =>
                {
                    // Each row of listapreco_cliente pairs one ltp_id with one cli_id, so a price
                    // list can serve many clients and a client can belong to many lists.
                    lv.MapLeftKey("ltp_id");
                    lv.MapRightKey("cli_id");
                    lv.ToTable("listapreco_cliente", "public");
                });
        }
    }
}
