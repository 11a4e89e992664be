/*
 * Maps BandeiraCartaoEmpresa onto public.bandeiracartaoempresa, requiring bnd_id, loc_id and
 * ctc_id and storing a credenciadora document and two rates.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class BandeiraCartaoEmpresaConfig : EntityTypeConfiguration<BandeiraCartaoEmpresa>
    {
        public BandeiraCartaoEmpresaConfig()
        {
            ToTable("bandeiracartaoempresa", "public");
            HasKey(b => b.bce_id);

            Property(b => b.bnd_id).IsRequired();
            Property(b => b.loc_id).IsRequired();
            Property(b => b.ctc_id).IsRequired();
            // Numero is a member of a complex type; HasColumnName stores it in
            // bce_cnpjcredenciadora instead of EF's default bce_cnpjcredenciadora_Numero.
            Property(b => b.bce_cnpjcredenciadora.Numero).HasColumnName("bce_cnpjcredenciadora").IsRequired().HasMaxLength(14);
            Property(b => b.bce_nomecredenciadora).HasMaxLength(200);
            // Precision 7 with scale 4 allows up to 999.9999, so 2.5 is stored as 2.5000.
            Property(b => b.bce_taxapadraocredito).HasPrecision(7, 4);
            Property(b => b.bce_taxapadraodebito).HasPrecision(7, 4);

            Property(b => b.bce_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
