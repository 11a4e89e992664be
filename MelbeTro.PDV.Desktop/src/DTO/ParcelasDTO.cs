/*
 * Row of prc_ values whose dates are held as strings, with optional FormaPagamento and
 * CondicaoPagamento entities attached.
 */
using MelbeTro.Data.Local.Entidades;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ParcelasDTO
    {
        public int prc_numeroparcela { get; set; }
        /// <summary>
        /// dataPagamento and the three prc_ dates are strings rather than DateTime, so comparing or
        /// sorting them needs parsing.
        /// </summary>
        public string dataPagamento { get; set; }
        public decimal prc_valor { get; set; }
        public string prc_datavencimento { get; set; }
        public string prc_dataprevisao { get; set; }
        public string prc_dataprorrogacao { get; set; }
        public long? prc_id { get; set; }
        public long? fpg_id { get; set; }
        public long? cpg_id { get; set; }
        public long? cpr_id { get; set; }
        public string prc_codigobarras { get; set; }
        public int prc_status { get; set; }
        public int Id { get; set; }
        public decimal? totalParcela { get; set; }
        public FormaPagamento formaPagamento { get; set; }
        public CondicaoPagamento condicaoPagamento { get; set; }
        /// <summary>
        /// recebimentoCartao is typed object, so its shape is not checked at compile time and
        /// readers must cast or inspect it.
        /// </summary>
        public object recebimentoCartao { get; set; }
    }
}
