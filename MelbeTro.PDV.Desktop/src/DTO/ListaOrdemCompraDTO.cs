/*
 * Flat row of orc_ columns with two name strings next to their ids; it has no behavior.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ListaOrdemCompraDTO
    {
        public long orc_id { get; set; }
        public long loc_id { get; set; }
        public long for_id { get; set; }
        public string nomeFornecedor { get; set; }
        /// <summary>
        /// trn_id and nomeTransportador may both be absent, while for_id is non-nullable and reads
        /// 0 if never set.
        /// </summary>
        public long? trn_id { get; set; }
        public string nomeTransportador { get; set; }
        public DateTime orc_datainclusao { get; set; }
        public DateTime orc_prazomaximo { get; set; }
        public string orc_observacao { get; set; }
        public int orc_status { get; set; }
        /// <summary>
        /// orc_dataconclusao is nullable, unlike the two other dates, so null marks it as not set,
        /// whereas an unset orc_datainclusao or orc_prazomaximo reads DateTime.MinValue.
        /// </summary>
        public DateTime? orc_dataconclusao { get; set; }
        public string orc_atendente { get; set; }

        public string orc_nropedido { get; set; }
        public string orc_formapagamento { get; set; }
        public decimal? orc_valorfrete { get; set; }
        public decimal? orc_valordesconto { get; set; }
        public decimal? orc_valortotal { get; set; }
    }
}
