/*
 * Maps MimeType to the mimetype table with an identity tpm_id, a required MIME string of up to 100
 * characters and a required extension. TipoAnexoConfig links these rows to attachment types
 * through a join table.
 */
#region

using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class MimeTypeConfig : EntityTypeConfiguration<MimeType>
    {
        public MimeTypeConfig()
        {
            ToTable("mimetype", "public");
            HasKey(mt => mt.tpm_id);
            Property(mt => mt.tpm_mimetype).IsRequired().HasMaxLength(100);
            // No length cap is set, so only presence is enforced for the extension.
            Property(mt => mt.tpm_extensao).IsRequired();

            Property(tt => tt.tpm_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
