/*
 * Maps one electronic-invoice event to the table EventosNfe. Each row is keyed locally by an
 * auto-increment Id and tied to its note only by the access-key string evt_chavenfe.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("EventosNfe")]
    public class EventosNfe
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public string evt_chavenfe { get; set; }
        /// <summary>
        /// sqlite-net stores an enum property by its underlying value unless the enum is marked to
        /// be stored as text. Renumbering TipoRecepcaoEvento would therefore change how saved rows
        /// read back.
        /// </summary>
        public MelbeTro.Data.Local.Enum.TipoRecepcaoEvento evt_tipoevento { get; set; }
        public DateTime evt_dataenvio { get; set; }
        public int evt_sequencia { get; set; }
        public string evt_texto { get; set; }
        public DateTime evt_dataprocessamento { get; set; }
        public string evt_protocolo { get; set; }

        public EventosNfe()
        {
        }

        public EventosNfe(string evt_chavenfe, MelbeTro.Data.Local.Enum.TipoRecepcaoEvento evt_tipoevento, DateTime evt_dataenvio, int evt_sequencia, string evt_texto, DateTime evt_dataprocessamento, string evt_protocolo)
        {
            this.evt_chavenfe = evt_chavenfe;
            this.evt_tipoevento = evt_tipoevento;
            this.evt_dataenvio = evt_dataenvio;
            this.evt_sequencia = evt_sequencia;
            this.evt_texto = evt_texto;
            this.evt_dataprocessamento = evt_dataprocessamento;
            this.evt_protocolo = evt_protocolo;
        }
    }
}
