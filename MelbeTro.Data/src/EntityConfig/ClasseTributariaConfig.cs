/*
 * Maps ClasseTributaria onto public.classetributaria, keyed by cct_id. It sets length limits on
 * the text columns and precision on the two cct_percreducao columns, and marks no column required.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class ClasseTributariaConfig : EntityTypeConfiguration<ClasseTributaria>
    {

        public ClasseTributariaConfig()
        {
            this.ToTable("classetributaria", "public");

            this.HasKey(c => c.cct_id);

            this.Property(c => c.cct_codigo).HasMaxLength(6);
            this.Property(c => c.cct_nome).HasMaxLength(200);
            this.Property(c => c.cct_descricao).HasMaxLength(1200);

            // Precision 7 with scale 4 keeps four decimal places, for example 12.3456, up to a
            // maximum of 999.9999; cct_percreducaocbs below uses the same shape.
            this.Property(c => c.cct_percreducaoibs).HasPrecision(7, 4);
            this.Property(c => c.cct_percreducaocbs).HasPrecision(7, 4);
            // Explicitly nullable, so a row may leave cct_tiposdfe empty.
            this.Property(c => c.cct_tiposdfe).HasMaxLength(600).IsOptional();

        }
    }
}
