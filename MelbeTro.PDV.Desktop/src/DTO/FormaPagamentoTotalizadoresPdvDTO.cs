/*
 * Totals per payment form, with the installments received under it.
 */
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class FormaPagamentoTotalizadoresPdvDTO
    {
        /// <summary>
        /// Starts ParcelasRecebidas empty so a form with no receipts still enumerates without a
        /// null check.
        /// </summary>
        public FormaPagamentoTotalizadoresPdvDTO()
        {
            ParcelasRecebidas = new List<ParcelasRecebidasPdvDTO>();
        }

        public long fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public int fpg_tipopagamento { get; set; }
        public decimal valorMovimento { get; set; }
        public List<ParcelasRecebidasPdvDTO> ParcelasRecebidas { get; set; }
    }
}
