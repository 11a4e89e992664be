/*
 * Flat record of one payable or receivable entry for PDV sync. It holds the location, optional
 * category and invoice links, the person, installment and schedule data, the amount and the
 * person's name.
 */
using System;

namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class ContaPagarReceberDTO
    {

        /// <summary>
        /// Nullable id, while loc_id and pes_id are non-nullable longs and always hold a value.
        /// </summary>
        public long? cpr_id { get; set; }
        public long loc_id { get; set; }
        public long? ctg_id { get; set; }
        public long? ctc_id { get; set; }
        public long? ntf_id { get; set; }
        public string cpr_numerodocumento { get; set; }
        public int cpr_numeroparcelas { get; set; }
        public int cpr_pagarreceber { get; set; }
        public string cpr_observacao { get; set; }
        public long pes_id { get; set; }
        /// <summary>
        /// Periodicity and day interval are separate nullable ints, so either, both or neither may
        /// be set.
        /// </summary>
        public int? cpr_periodicidade { get; set; }
        public int? cpr_intervalodias { get; set; }
        public DateTime? cpr_dataprimeiropagamento { get; set; }
        public string cpr_descricao { get; set; }
        public DateTime cpr_datainclusao { get; set; }
        public decimal? cpr_valorpagarreceber { get; set; }
        public string pes_nome { get; set; }
        /// <summary>
        /// ClienteId is a nullable int, narrower than the long pes_id.
        /// </summary>
        public int? ClienteId { get; set; }

    }
}
