/*
 * Maps InutilizacaoNfe to table inutilizacaonfe in schema public, keyed by inn_id, and marks every
 * other configured column required. Unlike most neighbouring configs, no database-generated option
 * is set on the key here.
 */
using MelbeTro.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace MelbeTro.Data.EntityConfig
{
    public class InutilizacaoNfeConfig : EntityTypeConfiguration<InutilizacaoNfe>
    {
        public InutilizacaoNfeConfig()
        {
            ToTable("inutilizacaonfe", "public");
            HasKey(i => i.inn_id);

            // The justificativa column is capped at 255 characters, so by default Entity Framework
            // rejects a longer value when saving.
            Property(i => i.inn_justificativa)
                .IsRequired()
                .HasMaxLength(255);

            Property(i => i.loc_id).IsRequired();
            Property(i => i.usu_id).IsRequired();
            Property(i => i.inn_datahora).IsRequired();
            Property(i => i.inn_ambiente).IsRequired();
            Property(i => i.inn_serie).IsRequired();
            Property(i => i.inn_modelodocfiscal).IsRequired();
            Property(i => i.inn_numeroinicial).IsRequired();
            Property(i => i.inn_numerofinal).IsRequired();
            Property(i => i.inn_justificativa).IsRequired();
            // The protocol column is required and holds at most 20 characters, so a row can be
            // saved only once a protocol value is present.
            Property(i => i.inn_protocoloinutilizacao).IsRequired().HasMaxLength(20);
        }
    }
}
