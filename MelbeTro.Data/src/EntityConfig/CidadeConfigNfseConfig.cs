/*
 * Maps the CidadeConfigNfse entity to table cidadeconfignfse in schema public, using cnf_id as its
 * primary key.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace MelbeTro.Data.EntityConfig
{
    public class CidadeConfigNfseConfig : EntityTypeConfiguration<CidadeConfigNfse>
    {
        public CidadeConfigNfseConfig()
        {
            //**********************************
            //Configurações para a entidade CidadeConfigNfse
            //**********************************

            this.ToTable("cidadeconfignfse", "public");
            this.HasKey(c => c.cnf_id);

            // With Identity, inserts leave cnf_id to the database, and Entity Framework reads the
            // generated value back into the entity once SaveChanges completes.
            this.Property(c => c.cnf_id)
                .HasDatabaseGeneratedOption(
                    DatabaseGeneratedOption.Identity);

        }
    }
}
