/*
 * Entity Framework mapping for PlanoContaContabil in table planocontacontabil of schema public.
 * Each row may point to a parent row through pcc_pai. It is also linked many-to-many to
 * ContaGerencial, ContaCorrente, Fornecedor and Cliente through four join tables whose left key is
 * always pcc_id. Every scalar column except pcc_pai is required.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class PlanoContaContabilConfig : EntityTypeConfiguration<PlanoContaContabil>
    {
        public PlanoContaContabilConfig()
        {
            ToTable("planocontacontabil", "public");
            HasKey(p => p.pcc_id);
            Property(p => p.emp_id).IsRequired();
            // pcc_pai gets no constraint here; it is optional through the HasOptional relationship
            // below, which needs it to be a nullable type.
            Property(p => p.pcc_pai);
            Property(p => p.pcc_codigoreduzido).IsRequired();
            Property(p => p.pcc_codigoestruturado).IsRequired().HasMaxLength(30);
            Property(p => p.pcc_analiticosintetico).IsRequired();
            Property(p => p.pcc_descricao).IsRequired().HasMaxLength(150);
            Property(p => p.pcc_grau).IsRequired();
            Property(p => p.pcc_natureza).IsRequired();
            Property(p => p.pcc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // WithMany() with no argument gives the parent no collection of children, so only a
            // child can navigate, through PlanoContaContabilPai.
            HasOptional(d => d.PlanoContaContabilPai)
                .WithMany()
                .HasForeignKey(i => i.pcc_pai);

            // Each join table row pairs a pcc_id with the other entity's key. Both sides expose
            // collections, the other side through its own PlanoContaContabil property.
            HasMany(u => u.ContaGerencial)
                .WithMany(l => l.PlanoContaContabil)
                .Map(ul =>
                {
                    ul.MapLeftKey("pcc_id");
                    ul.MapRightKey("ctg_id");
                    ul.ToTable("planoctacontabil_contagerencial", "public");
                });

            HasMany(u => u.ContaCorrente)
                .WithMany(l => l.PlanoContaContabil)
                .Map(ul =>
                {
                    ul.MapLeftKey("pcc_id");
                    ul.MapRightKey("ctc_id");
                    ul.ToTable("planoctacontabil_contacorrente", "public");
                });

            HasMany(u => u.Fornecedor)
                .WithMany(l => l.PlanoContaContabil)
                .Map(ul =>
                {
                    ul.MapLeftKey("pcc_id");
                    ul.MapRightKey("for_id");
                    ul.ToTable("planoctacontabil_fornecedor", "public");
                });

            HasMany(u => u.Cliente)
                .WithMany(l => l.PlanoContaContabil)
                .Map(ul =>
                {
                    ul.MapLeftKey("pcc_id");
                    ul.MapRightKey("cli_id");
                    ul.ToTable("planoctacontabil_cliente", "public");
                });
        }
    }
}
