/*
 * Plain data holder for one payment line with ids, descriptions and amounts. It keeps its two
 * dates as strings.
 */
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class FormaPagamentoNotaDTO
    {
        public int notaFiscalId { get; set; }
        public long fpg_id { get; set; }

        public string fpg_descricao { get; set; }
        public long cpg_id { get; set; }

        public string cpg_descricao { get; set; }
        public decimal valorPagamento { get; set; }
        public int tipoVenda { get; set; }
        public int pcl_numeroparcela { get; set; }//Número da Parcela

        /// <summary>
        /// This date and dataVencimento are strings rather than DateTime, so any parsing or format
        /// check falls to the code that reads them.
        /// </summary>
        public string dataPagamento { get; set; }

        /// <summary>
        /// valorPagamento, valorParcela and valor are three separate decimals, and nothing here
        /// derives one from another.
        /// </summary>
        public decimal valorParcela { get; set; }
        public int fpg_tipopagamento { get; set; }
        public decimal valor { get; set; }

        public string dataVencimento { get; set; }
        public long ctc_id { get; set; }

        private List<ParcelasDTO> parcelas { get; set; }
    }
}
