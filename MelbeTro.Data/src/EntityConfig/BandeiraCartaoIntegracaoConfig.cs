/*
 * Maps card-brand integration codes to public.bandeiracartaointegracao, with a database-generated
 * bci_id key. A composite unique index allows each brand at most one row per integration type.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class BandeiraCartaoIntegracaoConfig : EntityTypeConfiguration<BandeiraCartaoIntegracao>
    {
        public BandeiraCartaoIntegracaoConfig()
        {
            ToTable("bandeiracartaointegracao", "public");
            HasKey(b => b.bci_id);

            // This property and bci_tipointegracao use the same index name, so EF builds one
            // unique index over both columns, with bnd_id first (Order 1). Inserting a repeated
            // pair, e.g. brand 3 with type 1 twice, fails in the database.
            Property(b => b.bnd_id)
                .IsRequired()
                .HasColumnAnnotation(IndexAnnotation.AnnotationName,
                    new IndexAnnotation(new IndexAttribute("udx_bnd_id_bci_tipointegracao") { Order = 1, IsUnique = true }));

            Property(b => b.bci_tipointegracao)
                .IsRequired()
                .HasColumnAnnotation(IndexAnnotation.AnnotationName,
                    new IndexAnnotation(new IndexAttribute("udx_bnd_id_bci_tipointegracao") { Order = 2, IsUnique = true }));

            Property(b => b.bci_codigoretbandeira).IsRequired().HasMaxLength(30);

            // The database assigns bci_id on insert, and EF writes it back to the entity after
            // SaveChanges.
            Property(b => b.bci_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
