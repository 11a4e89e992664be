/*
 * Maps payment integration records to public.integrapagto. Each record has a required amount and
 * inclusion date; its link to a location is optional. It also stores text fields for the
 * integration id, authorization data, raw JSON and two CNPJ values.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class IntegraPagtoConfig : EntityTypeConfiguration<IntegraPagto>
    {
        public IntegraPagtoConfig()
        {
            ToTable("integrapagto", "public");
            HasKey(i => i.imp_id);
            // IsOptional makes loc_id nullable, so a payment can be stored without a location.
            Property(i => i.loc_id).IsOptional();
            Property(i => i.imp_idintegracao).HasMaxLength(40);
            // Precision (16,2) gives 14 integer digits and 2 decimals, e.g. 12345678901234.56.
            Property(i => i.imp_valor).IsRequired().HasPrecision(16, 2);
            // These three properties take EF's default mapping, with no explicit constraints.
            Property(i => i.imp_qtdeparcelas);
            Property(i => i.imp_statuspgto);
            Property(i => i.imp_bandeiracartao);
            Property(i => i.imp_datainclusao).IsRequired();
            Property(i => i.imp_autorizacaonsu).HasMaxLength(40);
            Property(i => i.imp_autorizacao).HasMaxLength(128);
            // imp_json is the widest column here, capped at 8000 characters.
            Property(i => i.imp_json).HasMaxLength(8000);
            Property(i => i.imp_cnpjlocal).HasMaxLength(14);
            Property(i => i.imp_cnpjadquirente).HasMaxLength(14);
            Property(i => i.imp_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
