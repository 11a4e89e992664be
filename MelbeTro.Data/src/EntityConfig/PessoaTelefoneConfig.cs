/*
 * Entity Framework mapping for PessoaTelefone in table pessoatelefone of schema public: psc_id is
 * the database-generated key, and psc_numero, psc_principal and psc_ativo are required.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class PessoaTelefoneConfig : EntityTypeConfiguration<PessoaTelefone>
    {
        public PessoaTelefoneConfig()
        {
            ToTable("pessoatelefone", "public");
            HasKey(pt => pt.psc_id);
            Property(pt => pt.psc_numero).IsRequired().HasMaxLength(20);
            Property(pt => pt.psc_ramal).HasMaxLength(20);
            Property(pt => pt.psc_principal).IsRequired();
            Property(pt => pt.psc_ativo).IsRequired();
            // codigo_integracao has no IsRequired, so it may be null.
            Property(pt => pt.codigo_integracao).HasMaxLength(100);
            Property(pt => pt.psc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        }

    }
}
