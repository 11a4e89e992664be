/*
 * A plain row of evt_ fields for one event. Both dates are non-nullable, so an unset date reads as
 * DateTime.MinValue rather than null.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ListaCorrecaoNotaFiscalDTO
    {
        public long evt_id { get; set; }
        public string evt_chavenfe { get; set; }
        public int evt_tipoevento { get; set; }
        public DateTime evt_dataEnvio { get; set; }
        public int evt_sequencia { get; set; }
        public string evt_texto { get; set; }
        public DateTime evt_dataprocessamento { get; set; }
        public string evt_protocolo { get; set; }
    }
}
