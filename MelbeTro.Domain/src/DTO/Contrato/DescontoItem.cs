/*
 * Describes one discount on a contract item: its value, type, cycle count, status and inclusion
 * timestamp.
 */
using System;

namespace MelbeTro.Domain.DTO.Contrato
{
    public class DescontoItem
    {
        public string DescontoId { get; set; }
        public decimal ValorDesconto { get; set; }
        public string TipoDesconto { get; set; }
        public int CiclosDesconto { get; set; }
        public string Status { get; set; }
        public DateTime DataInclusao { get; set; }


    }
}
