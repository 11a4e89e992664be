/*
 * Defines the local SQLite row for a terminal's TEF settings: server address, store and terminal
 * ids, the pinpad message, and whether the QR code string is returned.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("TefConfig")]
    public class TefConfig
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long loc_id { get; set; }
        public long pdv_id { get; set; }
        public bool tef_devolvestringqrcode { get; set; }
        public string tef_enderecoservidor { get; set; }
        /// <summary>
        /// tef_id is indexed for lookups, apart from the local Id key, and the attribute does not
        /// make it unique.
        /// </summary>
        [Indexed]
        public long tef_id { get; set; }
        public string tef_idloja { get; set; }
        public string tef_idterminal { get; set; }
        public string tef_mensagempinpad { get; set; }
    }
}
