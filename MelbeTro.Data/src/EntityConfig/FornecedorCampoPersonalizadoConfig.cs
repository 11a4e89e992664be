/*
 * Maps FornecedorCampoPersonalizado to its table in the public schema. Each row links cap_id to
 * for_id and holds a value of up to 1000 characters. A unique composite index lets each pair
 * appear only once.
 */
using MelbeTro.Domain.Entities;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class FornecedorCampoPersonalizadoConfig : EntityTypeConfiguration<FornecedorCampoPersonalizado>
    {
        public FornecedorCampoPersonalizadoConfig()
        {
            ToTable("fornecedorcampopersonalizado", "public");

            HasKey(c => c.fcp_id);

            Property(c => c.cap_id).IsRequired();
            Property(c => c.for_id).IsRequired();
            Property(c => c.fcp_valor).HasMaxLength(1000);

            // Both columns carry an IndexAttribute with the same name, so EF builds one unique
            // index over (cap_id, for_id), with Order putting cap_id first. Rows (3, 10) and (3,
            // 11) can coexist, but a second (3, 10) is rejected by the database.
            Property(c => c.cap_id)
                .IsRequired()
                .HasColumnAnnotation("Index", new IndexAnnotation(new[] { new IndexAttribute("udx_ForCamPer_cap_id_for_id") { Order = 1, IsUnique = true } }));

            Property(c => c.for_id)
                .IsRequired()
                .HasColumnAnnotation("Index", new IndexAnnotation(new[] { new IndexAttribute("udx_ForCamPer_cap_id_for_id") { Order = 2, IsUnique = true } }));

            // The database generates fcp_id on insert.
            Property(c => c.fcp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
