/*
 * Holds sales figures for one ven_id: nullable totalAPrazo, totalAVista, totalVendas, ticketMedio
 * and valorVendaLiquida, and a plain int quantidadeVendas; no field is computed from another in
 * this class.
 */
using MelbeTro.Domain.Dataannotations;
using MelbeTro.Domain.Entities;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.DTO
{
   public class VendedorVendasDTO
    {
        public string pes_nome { get; set; }
        public long ven_id { get; set; }
        public decimal? totalAPrazo { get; set; }
        public decimal? totalAVista { get; set; }
        public decimal? totalVendas { get; set; }
        public int quantidadeVendas { get; set; }
        public decimal? ticketMedio { get; set; }
        public decimal? valorVendaLiquida { get; set; }
    }
}
