/*
 * Maps ParametrosEmpresa to the parametrosempresa table in the public schema, keyed on a
 * database-generated par_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
namespace MelbeTro.Data.EntityConfig
{
    public class ParametrosEmpresaConfig : EntityTypeConfiguration<ParametrosEmpresa>
    {
        public ParametrosEmpresaConfig()
        {
            ToTable("parametrosempresa", "public");
            HasKey(pa => pa.par_id);

            Property(pa => pa.emp_id).IsRequired();
            Property(pa => pa.ope_id).IsOptional();
            Property(pa => pa.par_descritivopromissoria).HasMaxLength(8000);
            // Decimal(6,2) allows at most 9999.99 for par_multaparcelavencida.
            Property(pa => pa.par_multaparcelavencida).HasPrecision(6, 2);
            Property(pa => pa.par_caminhobalanca).HasMaxLength(255);
            Property(pa => pa.par_descritivopedidos).HasMaxLength(2000);

            // A unique index on emp_id allows one row per emp_id, and a second insert for the same
            // value fails in the database.
            HasIndex(pa => pa.emp_id).IsUnique();

            Property(pa => pa.par_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
