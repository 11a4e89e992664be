using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class PessoaConfig: EntityTypeConfiguration<Pessoa>
    {
        public PessoaConfig()
        {
            ToTable("pessoa", "public");

            HasKey(p => p.pes_id);
            
            // The name is required and limited to 200 characters.
            Property(p => p.pes_nome).IsRequired().HasMaxLength(200);            
            Property(p => p.pes_fisicajuridica).IsRequired();            
            Property(p => p.pes_datainclusao).IsRequired();
            Property(p => p.pes_ativo).IsRequired();
            Property(p => p.pes_idestrangeiro).HasMaxLength(50);
            Property(p => p.pes_orgaopublico).IsRequired();
            Property(p => p.pes_contato).IsRequired();
            Property(p => p.pes_parceiro).IsRequired();
            // Optional external code of up to 100 characters, matching the other person tables.
            Property(p => p.codigo_integracao).HasMaxLength(100);
            // pes_id is assigned by the database when the record is inserted.
            Property(p => p.pes_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // PessoaFisica and PessoaJuridica point at the person through their own pes_id column, a
            // many-to-one the database keeps; these single back references have no column of their own.
            Ignore(p => p.PessoaFisica);
            Ignore(p => p.PessoaJuridica);
        }
    }
}
