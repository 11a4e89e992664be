/*
 * Maps TipoAnexo to tipoanexo with an identity tpa_id and required company, active, mandatory and
 * multiple-allowed columns, then links it many-to-many with MimeType. The link lives only in the
 * join table tipoanexomimetype, so adding or removing an entry in MimeTypes writes or deletes a
 * row there when the context saves.
 */
#region

using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class TipoAnexoConfig : EntityTypeConfiguration<TipoAnexo>
    {
        public TipoAnexoConfig()
        {
            ToTable("tipoanexo", "public");
            HasKey(tt => tt.tpa_id);
            Property(tt => tt.tpa_descricao).IsRequired().HasMaxLength(200);
            Property(tt => tt.emp_id).IsRequired();
            Property(tt => tt.tpa_ativa).IsRequired();
            Property(tt => tt.tpa_obrigatorio).IsRequired();
            Property(tt => tt.tpa_permitemultiplos).IsRequired();
            Property(tt => tt.codigo_integracao).HasMaxLength(100);
            Property(tt => tt.tpa_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // Relacionamento Many-to-Many com MimeType
            HasMany(u => u.MimeTypes)
                .WithMany(l => l.TipoAnexo)
                .Map(ul =>
                {
                    // The left key is the column pointing back to TipoAnexo, the entity configured
                    // here, and the right key points to MimeType; swapping them would match each
                    // id against the wrong table.
                    ul.MapLeftKey("tpa_id");
                    ul.MapRightKey("tpm_id");
                    ul.ToTable("tipoanexomimetype", "public");
                });
        }
    }
}
