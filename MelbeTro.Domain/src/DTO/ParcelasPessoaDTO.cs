/*
 * Joins one prc_ with its cpr_ header, ctg_ label and pes_ name, and adds valorQuitado,
 * mcc_datapagamento and numeroDiasVencida for listing.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ParcelasPessoaDTO
    {
        public long? loc_id { get; set; }
        public long cpr_id { get; set; }
        public long? ntf_id { get; set; }
        public long? ctg_id { get; set; }
        public string ctg_descricao { get; set; }
        public string cpr_numerodocumento { get; set; }
        public int cpr_numeroparcelas { get; set; }
        public long prc_id { get; set; }
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
        public int prc_numeroparcela { get; set; }
        public decimal prc_valor { get; set; }
        public decimal? valorQuitado { get; set; }
        public DateTime prc_datavencimento { get; set; }
        public DateTime cpr_datainclusao { get; set; }
        /// <summary>
        /// mcc_datapagamento is nullable, so a row can exist without it.
        /// </summary>
        public DateTime? mcc_datapagamento { get; set; }
        public string prc_codigobarras { get; set; }
        public int prc_status { get; set; }
        public bool prc_estornado { get; set; }
        /// <summary>
        /// numeroDiasVencida is a stored int, not derived from prc_datavencimento here. It stays 0
        /// unless set, even when prc_datavencimento is in the past.
        /// </summary>
        public int numeroDiasVencida { get; set; }
    }
}
