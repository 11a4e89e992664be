/*
 * One short record of ntf_id, date, number and total, with a formaPgto list the constructor starts
 * empty. Nothing here checks the list against ntf_valortotal.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class NotaFiscalResumidoDTO
    {
        public Int64 ntf_id { get; set; }
        public DateTime ntf_dataemissao { get; set; }
        public Int64 ntf_numero { get; set; }
        public decimal ntf_valortotal { get; set; }
        public List<NotaFiscalFormaPagamentoDTO> formaPgto { get; set; }

        public NotaFiscalResumidoDTO()
        {
            formaPgto = new List<NotaFiscalFormaPagamentoDTO>();
        }
    }
}
