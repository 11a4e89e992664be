/*
 * Pairs an optional ped_datainclusao with a totalPedidos count.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class PedidoEvolucaoDTO
    {
        public DateTime? ped_datainclusao { get; set; }
        public int totalPedidos { get; set; }
    }
}
