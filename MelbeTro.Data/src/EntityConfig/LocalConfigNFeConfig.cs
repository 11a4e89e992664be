/*
 * Maps LocalConfigNFe to table localconfignfe in schema public, keyed by the identity column
 * lcn_id. Only the three emission-type and environment settings are required. Certificate,
 * contingency and validity fields are explicitly optional. Token, credential and URL strings get
 * length caps, with separate homologacao and producao columns for each.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class LocalConfigNFeConfig : EntityTypeConfiguration<LocalConfigNFe>
    {
        public LocalConfigNFeConfig()
        {
            ToTable("localconfignfe", "public");
            HasKey(c => c.lcn_id);

            Property(c => c.lcn_ambienteemissao).IsRequired();
            Property(c => c.lcn_tipoemissao).IsRequired();
            Property(c => c.lcn_tipoemissaonfce).IsRequired();
            // IsOptional lets these columns hold null in the table, so a configuration can exist
            // before a certificate or contingency time is set.
            Property(c => c.lcn_certificadoa1).IsOptional();
            Property(c => c.lcn_datahoracontingencia).IsOptional();
            Property(c => c.lcn_validadecertificado).IsOptional();
            Property(c => c.lcn_monitoramentonsuproducao).IsOptional().HasMaxLength(15);
            Property(c => c.lcn_monitoramentonsuhomologacao).IsOptional().HasMaxLength(15);
            Property(c => c.lcn_idtokennfcehom).IsOptional().HasMaxLength(10);
            Property(c => c.lcn_idtokennfceprod).IsOptional().HasMaxLength(10);
            Property(c => c.lcn_tokennfcehom).IsOptional().HasMaxLength(50);
            Property(c => c.lcn_tokennfceprod).IsOptional().HasMaxLength(50);
            // The prefeitura and NFS-e columns set neither IsOptional nor IsRequired, so their
            // nullability follows Entity Framework conventions. Only the length limits are applied
            // here, with 2500 characters for the token columns.
            Property(c => c.lcn_usuarioprefeitura).HasMaxLength(100);
            Property(c => c.lcn_senhaprefeitura).HasMaxLength(100);
            Property(c => c.lcn_tokennfsehomologacao).HasMaxLength(2500);
            Property(c => c.lcn_tokennfseproducao).HasMaxLength(2500);
            Property(c => c.lcn_urlnfsehomologacao).HasMaxLength(500);
            Property(c => c.lcn_urlnfseproducao).HasMaxLength(500);
            Property(c => c.lcn_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
