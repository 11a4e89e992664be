/*
 * Maps NfItemPisST to table nfitempisst in schema public the same way as NfItemPis. nfi_id is the
 * primary key, the foreign key to NotaFiscalItem and assigned by the caller, which gives each item
 * at most one row here, with no cascade on delete.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemPisSTConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<NfItemPisST>
    {
        public NfItemPisSTConfig()
        {
            this.ToTable("nfitempisst", "public");

            // Primary Key
            this.HasKey(n => n.nfi_id);

            // Properties
            this.Property(n => n.nfi_id).IsRequired();
            // These calls set no facets, so the columns keep EF's default type mapping for their
            // CLR types.
            this.Property(n => n.npt_valorbcpisst);
            this.Property(n => n.npt_percpisst);
            this.Property(n => n.npt_valorpisst);
            this.Property(n => n.npt_qtdevendida);
            this.Property(n => n.npt_valoraliquotapisst);

            // Relationships
            this.HasRequired(n => n.NotaFiscalItem).WithOptional().WillCascadeOnDelete(false);

            this.Property(n => n.nfi_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
