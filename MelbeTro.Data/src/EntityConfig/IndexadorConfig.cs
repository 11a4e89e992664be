/*
 * Maps Indexador to the indexador table in the public schema, with a database-generated idf_id and
 * a required idf_descricao of at most 100 characters, so a null description fails on save.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class IndexadorConfig : EntityTypeConfiguration<Indexador>
    {
        public IndexadorConfig()
            : base()
        {
            ToTable("indexador", "public");

            HasKey(ip => ip.idf_id);

            Property(ip => ip.idf_descricao)
                .IsRequired()
                .HasMaxLength(100);

            //AUTO-INCREMENT
            Property(h => h.idf_id)
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
