/*
 * Maps FuncionarioCampoPersonalizado to its table in the public schema. Each row links cap_id to
 * fun_id with a value of up to 1000 characters. A unique composite index lets each pair be stored
 * only once.
 */
using MelbeTro.Domain.Entities;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class FuncionarioCampoPersonalizadoConfig : EntityTypeConfiguration<FuncionarioCampoPersonalizado>
    {
        public FuncionarioCampoPersonalizadoConfig()
        {
            ToTable("funcionariocampopersonalizado", "public");

            HasKey(c => c.fcp_id);

            Property(c => c.cap_id).IsRequired();
            Property(c => c.fun_id).IsRequired();
            Property(c => c.fcp_valor).HasMaxLength(1000);

            // Sharing the index name with fun_id below merges both columns into one unique index
            // over (cap_id, fun_id), with cap_id first by Order. Pairs (2, 7) and (2, 8) are
            // allowed, but a second (2, 7) fails at insert.
            Property(c => c.cap_id)
                .IsRequired()
                .HasColumnAnnotation("Index", new IndexAnnotation(new[] { new IndexAttribute("udx_FunCamPer_cap_id_fun_id") { Order = 1, IsUnique = true } }));

            Property(c => c.fun_id)
                .IsRequired()
                .HasColumnAnnotation("Index", new IndexAnnotation(new[] { new IndexAttribute("udx_FunCamPer_cap_id_fun_id") { Order = 2, IsUnique = true } }));

            // The database generates fcp_id on insert.
            Property(c => c.fcp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
