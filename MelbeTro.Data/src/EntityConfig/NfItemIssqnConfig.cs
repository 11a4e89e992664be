/*
 * Maps NfItemIssqn to table nfitemissqn in schema public with nfi_id as primary key, and sets the
 * column length of its string properties, so a value longer than its limit (for example 8
 * characters in nfs_codigomunicipiofatogerador) is rejected on save.
 */
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class NfItemIssqnConfig : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<NfItemIssqn>
    {
        public NfItemIssqnConfig()
        {
            this.ToTable("nfitemissqn", "public");

            // Primary Key
            this.HasKey(n => n.nfi_id);

            // Properties
            this.Property(n => n.nfs_codigomunicipiofatogerador).HasMaxLength(7);
            this.Property(n => n.nfs_codigolistaservico).HasMaxLength(6).IsRequired();
            this.Property(n => n.nfs_codigoservico).HasMaxLength(20).IsRequired();
            this.Property(n => n.nfs_codigomunicipioincidencia).HasMaxLength(7).IsRequired();
            this.Property(n => n.nfs_codigopais).HasMaxLength(4).IsRequired();
            this.Property(n => n.nfs_numeroprocesso).HasMaxLength(30);
            this.Property(n => n.nfs_ctribmun).HasMaxLength(3);
            this.Property(n => n.nfs_cintcontrib).HasMaxLength(20);
            this.Property(n => n.nfs_codigoindoperacao).HasMaxLength(6);

            // With database generation turned off, the caller must assign nfi_id before insert,
            // and EF sends that value as given.
            this.Property(n => n.nfi_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
