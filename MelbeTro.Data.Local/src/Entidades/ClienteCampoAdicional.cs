/*
 * SQLite-mapped ClienteCampoAdicional row that stores the text value cca_valor a client has for
 * the field cac_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ClienteCampoAdicional")]
    public class ClienteCampoAdicional
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        /// <summary>
        /// Two client references sit side by side: ClienteId is an int? and cli_id a long?. Either
        /// one may be null.
        /// </summary>
        public int? ClienteId { get; set; }
        public long cac_id { get; set; }
        [Indexed]
        public long? cca_id { get; set; }
        public string cca_valor { get; set; }
        public long? cli_id { get; set; }

        public ClienteCampoAdicional()
        {
        }

        /// <summary>
        /// Sets every column except Id, which SQLite assigns on insert.
        /// </summary>
        public ClienteCampoAdicional(long? cca_id, int? ClienteId, long? cli_id, long cac_id, string cca_valor)
        {
            this.cca_id = cca_id;
            this.ClienteId = ClienteId;
            this.cli_id = cli_id;
            this.cac_id = cac_id;
            this.cca_valor = cca_valor;
        }
    }
}
