/*
 * Row of prc_ values with nullable links to cpr_, bol_, fpg_ and cpg_ ids and card data held in an
 * untyped field.
 */
using MelbeTro.Data.Local.Entidades;
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ParcelasRecebimentoCartaoDTO
    {
        public long? prc_id { get; set; }
        public long? cpr_id { get; set; }
        public long? bol_id { get; set; }
        public int prc_numeroparcela { get; set; }
        public decimal prc_valor { get; set; }
        public DateTime prc_datavencimento { get; set; }
        public DateTime? prc_dataprevisao { get; set; }
        public DateTime? prc_dataprorrogacao { get; set; }
        public string prc_codigobarras { get; set; }
        public int prc_status { get; set; }
        /// <summary>
        /// prc_valorquitadoparcial is nullable, so null and 0 are distinct states.
        /// </summary>
        public decimal? prc_valorquitadoparcial { get; set; }
        public int ContaPagarReceberId { get; set; }
        public bool prc_estornado { get; set; }
        public long? fpg_id { get; set; }
        public long? cpg_id { get; set; }
        /// <summary>
        /// recebimentoCartao is typed object; callers must cast it to whatever shape they stored,
        /// and a wrong cast fails only at run time.
        /// </summary>
        public object recebimentoCartao { get; set; }
    }
}
