/*
 * Maps CtePercurso to the ctepercurso table, keyed by an identity cpe_id. Each row pairs a cte_id
 * with an est_id at a given cpe_sequencia, and all three are required.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class CtePercursoConfig : EntityTypeConfiguration<CtePercurso>
    {
        public CtePercursoConfig()
            : base()
        {
            ToTable("ctepercurso", "public");

            HasKey(n => n.cpe_id);

            Property(n => n.cte_id)
                .IsRequired();

            Property(n => n.est_id)
                .IsRequired();

            // cpe_sequencia is required but not generated, so the caller supplies each position in
            // the sequence.
            Property(n => n.cpe_sequencia)
                .IsRequired();

            //AUTO-INCREMENT
            Property(n => n.cpe_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }
    }
}
