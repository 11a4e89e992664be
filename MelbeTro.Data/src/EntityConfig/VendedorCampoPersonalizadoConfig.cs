/*
 * Maps VendedorCampoPersonalizado to its table in the public schema. Each row ties cap_id to
 * ven_id with a value of up to 1000 characters. A unique composite index allows each pair only
 * once.
 */
using MelbeTro.Domain.Entities;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class VendedorCampoPersonalizadoConfig : EntityTypeConfiguration<VendedorCampoPersonalizado>
    {
        public VendedorCampoPersonalizadoConfig()
        {
            ToTable("vendedorcampopersonalizado", "public");

            HasKey(c => c.vcp_id);

            Property(c => c.cap_id).IsRequired();
            Property(c => c.ven_id).IsRequired();
            Property(c => c.vcp_valor).HasMaxLength(1000);

            // Using the same index name on both columns makes EF build one unique index over
            // (cap_id, ven_id), with cap_id first as Order 1. Pairs (4, 9) and (4, 12) are fine,
            // but inserting (4, 9) twice fails in the database.
            Property(c => c.cap_id)
                .IsRequired()
                .HasColumnAnnotation("Index", new IndexAnnotation(new[] { new IndexAttribute("udx_VenCamPer_cap_id_ven_id") { Order = 1, IsUnique = true } }));

            Property(c => c.ven_id)
                .IsRequired()
                .HasColumnAnnotation("Index", new IndexAnnotation(new[] { new IndexAttribute("udx_VenCamPer_cap_id_ven_id") { Order = 2, IsUnique = true } }));

            // The database generates vcp_id on insert.
            Property(c => c.vcp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
