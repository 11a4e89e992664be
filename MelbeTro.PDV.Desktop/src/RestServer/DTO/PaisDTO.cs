/*
 * Country record with name and Bacen code. Id and pse_id are both optional.
 */
using System;

namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class PaisDTO
    {
        public int? Id { get; set; }
        public int? pse_id { get; set; }
        public string pse_nome { get; set; }
        public string pse_codigobacen { get; set; }
    }
}
