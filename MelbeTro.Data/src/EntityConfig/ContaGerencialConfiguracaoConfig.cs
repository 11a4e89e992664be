/*
 * Maps ContaGerencialConfiguracao onto public.contagerencialconfiguracao as a dependent of
 * ContaGerencial. Each row belongs to one account through ctg_id and is deleted with it. A unique
 * composite index allows at most one row per account and cgc_tipo.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;
using MelbeTro.Helpers;

namespace MelbeTro.Data.EntityConfig
{
    public class ContaGerencialConfiguracaoConfig : EntityTypeConfiguration<ContaGerencialConfiguracao>
    {
        public ContaGerencialConfiguracaoConfig()
        {
            ToTable("contagerencialconfiguracao", "public");

            HasKey(co => co.cgc_id);

            Property(co => co.cgc_id)
               .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // ctg_id and cgc_tipo share the index name IX_ContaGerencialTipo, so EF builds one
            // unique index over (ctg_id, cgc_tipo) in that order rather than two. A second row
            // with the same pair is rejected by the database.
            Property(co => co.ctg_id)
                .IsRequired()
                .HasColumnAnnotation("Index", new IndexAnnotation(
                    new IndexAttribute("IX_ContaGerencialTipo") { Order = 1, IsUnique = true }));

            Property(co => co.cgc_tipo)
                .IsRequired()
                .HasColumnAnnotation("Index", new IndexAnnotation(
                    new IndexAttribute("IX_ContaGerencialTipo") { Order = 2, IsUnique = true }));

            Property(co => co.cgc_contagerencialdestino)
                .IsRequired();

            // WillCascadeOnDelete(true) puts ON DELETE CASCADE on this foreign key, so deleting a
            // ContaGerencial also removes its configuration rows.
            HasRequired(co => co.ContaGerencial)
                .WithMany(cg => cg.ContaGerencialConfiguracao)
                .HasForeignKey(co => co.ctg_id)
                .WillCascadeOnDelete(true);
            
        }
    }
}
