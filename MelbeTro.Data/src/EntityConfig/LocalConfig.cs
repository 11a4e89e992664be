/*
 * Maps the Local entity to table local in schema public for Entity Framework. The key is generated
 * by the database, each value object is spread over named flat columns, and codigo_integracao is
 * limited in length.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    /// <summary>
    /// Branch (local) of a company; the value objects are stored in the flat columns the raw SQL reads.
    /// </summary>
    public class LocalConfig : EntityTypeConfiguration<Local>
    {
        public LocalConfig()
        {
            ToTable("local", "public");

            HasKey(l => l.loc_id);
            // Identity means the database sets loc_id on insert.
            Property(l => l.loc_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(l => l.loc_cnpj.Numero).HasColumnName("loc_cnpj");
            Property(l => l.loc_cpf.Numero).HasColumnName("loc_cpf");
            Property(l => l.loc_cpfresponsavel.Numero).HasColumnName("loc_cpfresponsavel");
            Property(l => l.loc_inscricaoestadual.NumeroInscricaoEstadual).HasColumnName("loc_inscricaoestadual");
            // The inscrição estadual is stored in two columns: its number and its state go
            // separately.
            Property(l => l.loc_inscricaoestadual.UfEstado).HasColumnName("loc_inscricaoestadual_ufestado");
            Property(l => l.loc_email.Endereco).HasColumnName("loc_email");
            // Limits codigo_integracao to 100 characters.
            Property(l => l.codigo_integracao).HasMaxLength(100);
        }
    }
}
