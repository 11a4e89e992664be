/*
 * Stores NfItemIbsCbs in nfitemibscbs as an optional one-to-one extension of NotaFiscalItem that
 * shares its key. Each row has two required codes and three parallel groups of seven decimal
 * columns, suffixed ibsuf, ibsmun and cbs.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemIbsCbsConfig : EntityTypeConfiguration<NfItemIbsCbs>
    {
        public NfItemIbsCbsConfig()
        {
            this.ToTable("nfitemibscbs", "public");

            this.HasKey(n => n.nfi_id);

            this.Property(n => n.cst_codigo).HasMaxLength(3).IsRequired();
            this.Property(n => n.cct_codigo).HasMaxLength(6).IsRequired();

            // Precision 13,2 leaves 11 integer digits and 2 decimals, so the largest value is
            // 99999999999.99.
            this.Property(n => n.nic_valorbcibscbs).HasPrecision(13, 2);

            // Every group has the same shape: aliq and perc columns at 5,2 top out at 999.99,
            // valor columns at 15,2 reach 9999999999999.99, and percreduc at 7,4 keeps four
            // decimals, for example 12.3456.
            this.Property(n => n.nic_aliqibsuf).HasPrecision(5, 2);
            this.Property(n => n.nic_percdifibsuf).HasPrecision(5, 2);
            this.Property(n => n.nic_valordifibsuf).HasPrecision(15, 2);
            this.Property(n => n.nic_valordevolibsuf).HasPrecision(15, 2);
            this.Property(n => n.nic_percreducibsuf).HasPrecision(7, 4);
            this.Property(n => n.nic_aliqefetibsuf).HasPrecision(5, 2);
            this.Property(n => n.nic_valoribsuf).HasPrecision(15, 2);

            this.Property(n => n.nic_aliqibsmun).HasPrecision(5, 2);
            this.Property(n => n.nic_percdifibsmun).HasPrecision(5, 2);
            this.Property(n => n.nic_valordifibsmun).HasPrecision(15, 2);
            this.Property(n => n.nic_valordevolibsmun).HasPrecision(15, 2);
            this.Property(n => n.nic_percreducibsmun).HasPrecision(7, 4);
            this.Property(n => n.nic_aliqefetibsmun).HasPrecision(5, 2);
            this.Property(n => n.nic_valoribsmun).HasPrecision(15, 2);

            this.Property(n => n.nic_aliqcbs).HasPrecision(5, 2);
            this.Property(n => n.nic_percdifcbs).HasPrecision(5, 2);
            this.Property(n => n.nic_valordifcbs).HasPrecision(15, 2);
            this.Property(n => n.nic_valordevolcbs).HasPrecision(15, 2);
            this.Property(n => n.nic_percreduccbs).HasPrecision(7, 4);
            this.Property(n => n.nic_aliqefetcbs).HasPrecision(5, 2);
            this.Property(n => n.nic_valorcbs).HasPrecision(15, 2);

            // Each row requires a NotaFiscalItem, while an item may have none. nfi_id serves as
            // both key and foreign key. Because delete does not cascade, an item that still has a
            // row here cannot be deleted until that row is removed.
            this.HasRequired(n => n.NotaFiscalItem).WithOptional().WillCascadeOnDelete(false);

            // The key is never generated, so nfi_id must be set to the owning item's key before
            // insert.
            this.Property(n => n.nfi_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
