/*
 * Maps ParametrosLocal to public.parametroslocal with a database-generated par_id key. It requires
 * loc_id, leaves ope_id and ser_id optional, caps the lengths of its text columns and puts a
 * unique index on loc_id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ParametrosLocalConfig : EntityTypeConfiguration<ParametrosLocal>
    {
        public ParametrosLocalConfig()
        {
            ToTable("parametroslocal", "public");

            HasKey(pa => pa.par_id);

            Property(pa => pa.loc_id).IsRequired();
            Property(pa => pa.ope_id).IsOptional();
            Property(pa => pa.par_mensagemdocumentos).HasMaxLength(1000);
            Property(pa => pa.par_payeridempresa).HasMaxLength(6);
            Property(pa => pa.par_payeridloja).HasMaxLength(4);
            Property(pa => pa.par_payeridterminal).HasMaxLength(2);
            Property(pa => pa.par_numerowhatsapp).HasMaxLength(15);
            Property(pa => pa.ser_id).IsOptional();
			Property(pa => pa.par_maximodesconto).HasPrecision(5, 2);
			
			// The unique index allows at most one row per loc_id, so the database rejects a second
			// row with the same loc_id.
			HasIndex(pa => pa.loc_id).IsUnique();

            Property(pa => pa.par_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
