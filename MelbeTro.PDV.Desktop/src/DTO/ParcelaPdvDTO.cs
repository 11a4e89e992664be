/*
 * Flat row joining cpr_, prc_, pes_, loc_ and client document fields with no behavior. Several
 * keys appear twice with different types: cpr_id and prc_id are longs while ContaPagarReceberId
 * and parcelaId are ints, and cli_id is a nullable long beside a plain int ClienteId.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ParcelaPdvDTO
    {
        public int Id { get; set; }
        public long? loc_id { get; set; }
        public long cpr_id { get; set; }
        public long? ntf_id { get; set; }
        public string cpr_numerodocumento { get; set; }
        public int cpr_numeroparcelas { get; set; }
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        public long prc_id { get; set; }
        public int prc_numeroparcela { get; set; }
        public decimal prc_valor { get; set; }
        public decimal? valorQuitado { get; set; }
        public int ContaPagarReceberId { get; set; }
        public int parcelaId { get; set; }
        public DateTime prc_datavencimento { get; set; }
        public string prc_codigobarras { get; set; }
        public int prc_status { get; set; }
        public bool prc_estornado { get; set; }
        public DateTime cpr_datainclusao { get; set; }
        public DateTime? mvx_datahoramovimento { get; set; }
        public long? cli_id { get; set; }
        public int ClienteId { get; set; }
        public int pcl_numerodias { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        public string loc_descricao { get; set; }
        /// <summary>
        /// notaFiscalId is a nullable int while ntf_id is a nullable long; nothing here keeps them
        /// equal.
        /// </summary>
        public int? notaFiscalId { get; set; }

    }
}
