/*
 * Maps a fiscal series for location loc_id and document model mdf_id, with series text, number and
 * the optional last number issued.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("SerieFiscal")]
    public class SerieFiscal
    {
        [PrimaryKey]
        public long ser_id { get; set; }
        public long loc_id { get; set; }
        public string mdf_id { get; set; }
        public int? ser_emitentedocumento { get; set; }
        public int ser_numero { get; set; }
        public string ser_serie { get; set; }
        public long? ser_ultimonumemitido { get; set; }
    }
}
