/*
 * Maps Cidade to the cidade table in the public schema, storing the CodigoCep members of the
 * starting and ending CEP properties in their own named columns.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CidadeConfig : EntityTypeConfiguration<Cidade>
    {
        public CidadeConfig()
        {
            ToTable("cidade", "public");

            HasKey(c => c.cid_id);

            Property(c => c.cid_descricao).IsRequired().HasMaxLength(100);
            // cid_ibge is explicitly optional, so the column accepts null.
            Property(c => c.cid_ibge).IsOptional();
            // The CodigoCep member of each range property is renamed to cid_numcepinicial or
            // cid_numcepfinal, is limited to eight characters and, unlike the one in Cep, is not
            // required.
            Property(c => c.cid_numcepinicial.CodigoCep).HasColumnName("cid_numcepinicial")
                .HasMaxLength(8);
            Property(c => c.cid_numcepfinal.CodigoCep).HasColumnName("cid_numcepfinal")
                .HasMaxLength(8);
            Property(c => c.cid_ddd1).HasMaxLength(2);
            Property(c => c.cid_ddd2).HasMaxLength(2);
            Property(c => c.cid_status).IsRequired();

            Property(c => c.cid_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
