/*
 * Maps Ncm to public.ncm, including the CodigoNcm value held inside ncm_codigo, optional cip and
 * extipi codes, a required description and active flag, and a database-generated ncm_id.
 */
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class NcmConfig : EntityTypeConfiguration<Ncm>
    {
        public NcmConfig()
        {
            ToTable("ncm", "public");
            HasKey(n => n.ncm_id);

            Property(n => n.cip_entrada).HasMaxLength(5);
            Property(n => n.cip_saida).HasMaxLength(5);

            // CodigoNcm sits inside ncm_codigo, so without this rename EF would name the column
            // ncm_codigo_CodigoNcm. Both calls configure the same column, which ends up named
            // ncm_codigo, NOT NULL and capped at 9 characters.
            Property(n => n.ncm_codigo.CodigoNcm).HasColumnName("ncm_codigo");

            Property(n=> n.ncm_codigo.CodigoNcm)
                    .IsRequired()
                    .HasMaxLength(9);

            Property(n => n.ncm_extipi).HasMaxLength(2);

            Property(n => n.ncm_descricao)
                    .IsRequired()
                    .HasMaxLength(500);

            Property(n => n.ncm_percentual);

            Property(n => n.ncm_ativo).IsRequired();

            Property(n => n.ncm_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
