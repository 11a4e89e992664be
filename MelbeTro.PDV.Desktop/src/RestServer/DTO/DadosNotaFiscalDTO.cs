/*
 * Holds an invoice's DateTime and its decimal total value.
 */
using System;

namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class DadosNotaFiscalDTO
    {
        public DateTime data { get; set; }
        public decimal valorTotal { get; set; }
    }
}
