/*
 * Maps TransportadorCampoPersonalizado to its table in the public schema. Each row ties cap_id to
 * trn_id with a value of up to 1000 characters. A unique composite index keeps each pair to a
 * single row.
 */
using MelbeTro.Domain.Entities;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class TransportadorCampoPersonalizadoConfig : EntityTypeConfiguration<TransportadorCampoPersonalizado>
    {
        public TransportadorCampoPersonalizadoConfig()
        {
            ToTable("transportadorcampopersonalizado", "public");

            HasKey(c => c.tcp_id);

            Property(c => c.cap_id).IsRequired();
            Property(c => c.trn_id).IsRequired();
            Property(c => c.tcp_valor).HasMaxLength(1000);

            // Both columns name the same index, so EF creates one unique index over (cap_id,
            // trn_id), with Order placing cap_id first. Rows (5, 1) and (5, 2) can coexist, while
            // a second (5, 1) violates the index at insert.
            Property(c => c.cap_id)
                .IsRequired()
                .HasColumnAnnotation("Index", new IndexAnnotation(new[] { new IndexAttribute("udx_TrnCamPer_cap_id_trn_id") { Order = 1, IsUnique = true } }));

            Property(c => c.trn_id)
                .IsRequired()
                .HasColumnAnnotation("Index", new IndexAnnotation(new[] { new IndexAttribute("udx_TrnCamPer_cap_id_trn_id") { Order = 2, IsUnique = true } }));

            // The database generates tcp_id on insert.
            Property(c => c.tcp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
