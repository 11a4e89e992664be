/*
 * Holds one installment row together with fields from its parent cpr_ record, nullable links such
 * as ctg_id, ctc_id, ntf_id, ped_id, orc_id and bol_id, person naming and bank logo text. Amount,
 * due date and expected date are non-nullable, while valor_quitado and saldo are nullable. Nothing
 * here computes saldo from prc_valor and valor_quitado.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ParcelaDTO
    {
        public long cpr_id { get; set; }
        public string cpr_descricao { get; set; }
        public long loc_id { get; set; }
        public long? ctg_id { get; set; }
        public string ctg_descricao { get; set; }
        public string ctg_descricaoResumida { get; set; }
        public long? ctc_id { get; set; }
        public long? mcc_id { get; set; }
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
        public DateTime prc_datavencimento { get; set; }
        public DateTime prc_dataprevisao { get; set; }
        public string cpr_observacao { get; set; }
        public int cpr_pessoaperfil { get; set; }
        public string cpr_numerodocumento { get; set; }
        public string ban_logo_parcela { get; set; }
        public string ban_logo_pagamento { get; set; }
        public decimal? vlr_parcelas { get; set; }
        /// <summary>
        /// A nullable count beside the non-nullable cpr_totalparcelas and cpr_numeroparcelas; the
        /// class does not keep the three in agreement.
        /// </summary>
        public int? totalparcelas { get; set; }
        public int prc_status { get; set; }
        public long? ntf_numero { get; set; }
        public string ser_serie { get; set; }
        public string ban_id { get; set; }
        public int cpr_numeroparcelas { get; set; }
        public string pej_nomefantasia { get; set; }
        public string pef_apelido { get; set; }
        public long? cli_codigo { get; set; }
        public long? for_codigo { get; set; }
    }
}
