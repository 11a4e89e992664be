/*
 * Carries one history entry of an order for reports: the text that usu_id recorded against ped_id,
 * and when.
 */
using System;

namespace MelbeTro.Domain.DTO.Reports
{
    public class PedidoHistoricoRptDTO
    {
        public long pdh_id { get; set; }
        public long ped_id { get; set; }
        public long usu_id { get; set; }
        public DateTime pdh_data { get; set; }
        public string pdh_descricao { get; set; }
        public string pdh_observacao { get; set; }
    }
}
