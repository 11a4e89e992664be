/*
 * Maps receipts to public.recibo with a database-generated rec_id key. Location, date-time and
 * number are required.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.EntityConfig
{
    public class ReciboConfig : EntityTypeConfiguration<Recibo>
    {
        public ReciboConfig()
        {
            ToTable("recibo", "public");
            HasKey(r => r.rec_id);
            Property(r => r.loc_id).IsRequired();
            // usu_id is only registered here, with no constraints added.
            Property(r => r.usu_id);
            Property(r => r.rec_datahora).IsRequired();
            Property(r => r.rec_numero).IsRequired();            
            // The financial description is optional and capped at 100 characters.
            Property(r => r.rec_decricaofinanceiro).HasMaxLength(100);
            Property(r => r.rec_id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
        }
    }
}
