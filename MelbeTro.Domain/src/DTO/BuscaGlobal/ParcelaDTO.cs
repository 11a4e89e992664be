/*
 * Flat record of one parcela search row that mixes columns with the prefixes cpr_, prc_, ctg_,
 * ctc_, mcc_, ban_ and others into one object holding data only.
 */
using System;

namespace MelbeTro.Domain.DTO.BuscaGlobal
{
    public class ParcelaDTO
    {
        public long cpr_id { get; set; }
        public string cpr_descricao { get; set; }
        public long loc_id { get; set; }
        public long ctg_id { get; set; }
        public string ctg_descricao { get; set; }
        public string ctg_descricaoResumida { get; set; }
        /// <summary>
        /// The nullable ids here and below (ctc_id, mcc_id, ntf_id, ped_id, orc_id, bol_id) can
        /// each be null on their own, and nothing in the class requires any of them to be set.
        /// </summary>
        public long? ctc_id { get; set; }
        public long? mcc_id { get; set; }
        public DateTime? mcc_datahora { get; set; }
        public string ctc_descricao { get; set; }
        public long? ntf_id { get; set; }
        public long? ped_id { get; set; }
        public long? orc_id { get; set; }
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
        public long? bol_id { get; set; }
        public long prc_id { get; set; }
        public int cpr_pagarreceber { get; set; }
        public int prc_numeroparcela { get; set; }
        public int cpr_totalparcelas { get; set; }
        public decimal prc_valor { get; set; }
        public decimal? valor_quitado { get; set; }
        public decimal? saldo { get; set; }
        /// <summary>
        /// Both dates are non-nullable, so an instance whose dates are never assigned carries
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime prc_datavencimento { get; set; }
        public DateTime prc_dataprevisao { get; set; }
        public string cpr_observacao { get; set; }
        public int cpr_pessoaperfil { get; set; }
        public string cpr_numerodocumento { get; set; }
        /// <summary>
        /// Raw image bytes, null when no logo is assigned.
        /// </summary>
        public byte[] ban_logo_parcela { get; set; }
        public byte[] ban_logo_pagamento { get; set; }
        public decimal? vlr_parcelas { get; set; }
        public int? totalparcelas { get; set; }
        public int prc_status { get; set; }
        public long ntf_numero { get; set; }
        public string ser_serie { get; set; }
        /// <summary>
        /// ban_id is a string, unlike the numeric ids elsewhere in this class.
        /// </summary>
        public string ban_id { get; set; }
        public int cpr_numeroparcelas { get; set; }
        public string statusConta { get; set; }
    }
}
