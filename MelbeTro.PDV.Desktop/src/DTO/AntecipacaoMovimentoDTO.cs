/*
 * One use of an advance: amount and settlement date, linked to the advance, a note and a PDV note
 * id.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class AntecipacaoMovimentoDTO
    {
        public long? anm_id { get; set; }
        public long? acf_id { get; set; }
        public DateTime anm_dataquitacao { get; set; }
        public decimal anm_valor { get; set; }
        public long? ntf_id { get; set; }
        public string idValePresente { get; set; }
        public int idNotaFiscalPDV { get; set; }
    }
}
