/*
 * Maps CteAutores to table cteautores in the public schema. Each row must carry both a cte_id and
 * a cep_id, and its text columns have length caps that EF checks against the entity before it
 * writes the row.
 */
#region

using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

#endregion

namespace MelbeTro.Data.EntityConfig
{
    public class CteAutoresConfig : EntityTypeConfiguration<CteAutores>
    {
        public CteAutoresConfig()
        {
            ToTable("cteautores", "public");
            HasKey(n => n.cta_id);
            Property(n => n.cte_id).IsRequired();
            // A value longer than 14 characters fails validation on save, so a document number
            // must be stored without separators to fit.
            Property(n => n.cta_cnpjcpf).HasMaxLength(14);
            Property(n => n.cta_inscricaoestadual).HasMaxLength(14);
            Property(n => n.cta_razaosocial).HasMaxLength(60);
            Property(n => n.cta_nomefantasia).HasMaxLength(60);
            Property(n => n.cta_telefone).HasMaxLength(20);
            Property(n => n.cta_Logradouro).HasMaxLength(60);
            Property(n => n.cta_numero).HasMaxLength(15);
            Property(n => n.cta_complemento).HasMaxLength(200);
            Property(n => n.cta_bairro).HasMaxLength(60);
            Property(n => n.cep_id).IsRequired();
            Property(n => n.cta_email).HasMaxLength(60);
            // Identity lets the database assign cta_id on insert, so new entities can be added
            // with the key left unset.
            Property(c => c.cta_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
