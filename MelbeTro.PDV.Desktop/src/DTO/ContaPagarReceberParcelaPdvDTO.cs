/*
 * Plain property bags with no logic. ContaPagarReceberParcelaPdvDTO joins cpr_, pes_ and prc_
 * columns with nullable adjustment amounts. It nests RecebimentoCartao2DTO entries, and each of
 * those holds RecebimentoCartaoParcela2DTO entries that refer back by prc_id. No constructor
 * initializes either list, so recebimentoCartao and recebimentoCartaoParcela stay null until a
 * caller or deserializer assigns them, and readers must check for null before iterating.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ContaPagarReceberParcelaPdvDTO
    {
        public long? cpr_id { get; set; }
        public long? ntf_id { get; set; }
        public long? notaFiscalId { get; set; }
        public string cpr_numerodocumento { get; set; }
        public int cpr_numeroparcelas { get; set; }
        public string cpr_descricao { get; set; }
        public decimal cpr_valorpagarreceber { get; set; }        
        public int? ClienteId { get; set; }
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        /// <summary>
        /// ContaPagarReceberId is a plain int while cpr_id and prc_id are nullable longs, so an
        /// unset ContaPagarReceberId reads 0 rather than null.
        /// </summary>
        public int ContaPagarReceberId { get; set; }
        public long? prc_id { get; set; }
        public int? parcelaId { get; set; }
        public int prc_numeroparcela { get; set; }
        public decimal prc_valor { get; set; }
        public DateTime prc_datavencimento { get; set; }
        public string prc_codigobarras { get; set; }
        public int prc_status { get; set; }
        /// <summary>
        /// These four amounts are nullable, so null and 0 are different states; valorPago below is
        /// non-nullable and reads 0 when unset.
        /// </summary>
        public decimal? valorJuros { get; set; }
        public decimal? valorMulta { get; set; }
        public decimal? valorOriginal { get; set; }
        public decimal? valorQuitado { get; set; }
        public decimal? valorDesconto { get; set; }
        public decimal valorPago { get; set; }
        public List<RecebimentoCartao2DTO> recebimentoCartao { get; set; }
    }

    public class RecebimentoCartao2DTO
    {
        public int tipoParcelamento { get; set; }
        public int bce_id { get; set; }
        public int rcc_parcelarecebimento { get; set; }
        public decimal rcc_valor { get; set; }
        public string rcc_nsu { get; set; }
        public DateTime rcc_previsaorecebimento { get; set; }
        public List<RecebimentoCartaoParcela2DTO> recebimentoCartaoParcela { get; set; }
    }

    public class RecebimentoCartaoParcela2DTO
    {
        /// <summary>
        /// prc_id is a non-nullable long here, so an entry built without it points at 0, not null.
        /// </summary>
        public long prc_id { get; set; }
        public decimal rcp_valor { get; set; }
        public decimal? rcp_valorjuros { get; set; }
        public decimal? rcp_valormulta { get; set; }
        public decimal? rcp_valordesconto { get; set; }
    }
}
