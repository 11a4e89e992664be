/*
 * Maps CstPisCofins to table cstpiscofins in schema public. Its key is a code of up to five
 * characters that callers supply, and its required description holds up to 200 characters.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class CstPisCofinsConfig : EntityTypeConfiguration<CstPisCofins>
    {
        public CstPisCofinsConfig()
        {
            ToTable("cstpiscofins", "public");
            HasKey(c => c.cpc_id);

            Property(c => c.cpc_id).HasMaxLength(5);
            Property(c => c.cpc_descricao).IsRequired().HasMaxLength(200);            
        }
    }
}
