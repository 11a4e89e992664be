/*
 * Maps Empresa to table empresa in schema public. It has a database-generated key, required trade
 * and legal names, a required active flag, usage flag and inclusion date, and an optional
 * integration code.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class EmpresaConfig : EntityTypeConfiguration<Empresa>
    {
        public EmpresaConfig()
        {
            ToTable("empresa", "public");
            HasKey(e => e.emp_id);

            Property(e => e.emp_nomefantasia)
                .IsRequired().HasMaxLength(120);

            Property(e => e.emp_razaosocial)
                .IsRequired().HasMaxLength(200);

            Property(e => e.emp_ativa)
                .IsRequired();

            Property(e => e.emp_datainclusao)
                .IsRequired();

            // These two properties are registered without facets, so EF's conventions apply and
            // their nullability follows the property types.
            Property(e => e.emp_regimetributario);

            Property(e => e.emp_enquadramentofiscal);

            Property(e => e.emp_id)                
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // The integration code is not required and is capped at 100 characters.
            Property(e => e.codigo_integracao)                
                 .HasMaxLength(100);

            Property(e => e.emp_usasac)
                .IsRequired();
        }
    }
}
