/*
 * A listing row for one orc_ record that carries nomeFornecedor and nomeTransportador beside
 * for_id and trn_id, so one object holds both the ids and the display names.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ListaOrdemCompraDTO
    {
        public long orc_id { get; set; }
        public long loc_id { get; set; }
        public long for_id { get; set; }
        public string nomeFornecedor { get; set; }
        public long? trn_id { get; set; }
        public string nomeTransportador { get; set; }
        public DateTime orc_datainclusao { get; set; }
        public DateTime orc_prazomaximo { get; set; }
        public string orc_observacao { get; set; }
        public int orc_status { get; set; }
        /// <summary>
        /// Of the dates, only orc_dataconclusao is nullable. orc_prazomaximo reads
        /// DateTime.MinValue when unset.
        /// </summary>
        public DateTime? orc_dataconclusao { get; set; }
        public string orc_atendente { get; set; }
        public string orc_nropedido { get; set; }
        public string orc_formapagamento { get; set; }
        /// <summary>
        /// orc_valorfrete, orc_valordesconto and orc_valortotal are nullable and independent.
        /// orc_valortotal is not computed from the other two here.
        /// </summary>
        public decimal? orc_valorfrete { get; set; }
        public decimal? orc_valordesconto { get; set; }
        public decimal? orc_valortotal { get; set; }
    }
}
