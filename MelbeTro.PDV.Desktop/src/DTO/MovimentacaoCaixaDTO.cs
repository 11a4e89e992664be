/*
 * One cash movement: amount, discount, interest and fine, links to installment, account, form and
 * condition, plus a date and an entry flag.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class MovimentacaoCaixaDTO
    {
        public string mcc_complemento { get; set; }
        public string cpr_numerodocumento { get; set; }
        public long? ntf_id { get; set; }
        public long? pes_id { get; set; }
        public int? prc_status { get; set; }
        public decimal? mcc_valordesconto { get; set; }
        public decimal? mcc_valorjuros { get; set; }
        public decimal? mcc_valormulta { get; set; }
        public string prc_codigobarras { get; set; }
        public long? ctg_id { get; set; }
        public long? ctc_id { get; set; }
        /// <summary>
        /// Required, while the discount, interest and fine values above are nullable.
        /// </summary>
        public decimal mcc_valor { get; set; }
        public long? fpg_id { get; set; }
        public long? cpg_id { get; set; }
        public long? prc_id { get; set; }
        public bool gerarEntrada { get; set; }
        /// <summary>
        /// Non-null DateTime, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime dataPagamentoRecebimento { get; set; }

        /// <summary>
        /// An int, unlike the long ids above.
        /// </summary>
        public int movimentoCaixaId { get; set; }
    }
}
