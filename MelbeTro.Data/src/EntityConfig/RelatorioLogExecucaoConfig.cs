/*
 * Maps the RelatorioLogExecucao entity to public.rel_logexecucao. Unlike most sibling mappings, it
 * sets no database-generated option on its key rel_execucaoid.
 */
namespace MelbeTro.Data.EntityConfig
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;
    using MelbeTro.Domain.Entities;

    public class RelatorioLogExecucaoConfig : EntityTypeConfiguration<RelatorioLogExecucao>
    {
        public RelatorioLogExecucaoConfig()
        {
            ToTable("rel_logexecucao", "public");

            HasKey(r => r.rel_execucaoid);

            Property(r => r.rel_empresa).IsRequired();
            Property(r => r.rel_local).IsRequired();
            Property(r => r.rel_relatorio).IsRequired().HasMaxLength(100);
            Property(r => r.rel_datahoraemissao).IsRequired().HasMaxLength(30);
            // The parameters column allows up to 5000 characters, the widest text limit in this
            // mapping.
            Property(r => r.rel_parametros).IsRequired().HasMaxLength(5000);
            // IsOptional makes the column nullable, so a log row may carry no rendering time.
            Property(r => r.rel_temporenderizacao).IsOptional();
            Property(r => r.rel_exception).HasMaxLength(1000);
        }
    }
}
