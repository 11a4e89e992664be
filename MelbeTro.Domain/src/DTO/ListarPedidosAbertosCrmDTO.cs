/*
 * A row of ped_ fields in which almost every value is nullable. stp_id is the exception and reads
 * 0 when not set.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ListarPedidosAbertosCrmDTO
    {
        public long? ped_id { get; set; }
        public long? ped_numero { get; set; }
        public DateTime? ped_datainclusao { get; set; }
        public DateTime? ped_dataprevisaoentrega { get; set; }
        public long? cli_id { get; set; }
        public decimal? pdi_valortotal { get; set; }
        public decimal? ped_totalitens { get; set; }
        public long stp_id { get; set; }
    }
}
