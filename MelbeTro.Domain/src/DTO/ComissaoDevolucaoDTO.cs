/*
 * Records one return linked to a note, with its value and date; ven_id is nullable, so a return
 * may have no seller attached.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ComissaoDevolucaoDTO
    {
        public long dfr_id { get; set; }
        public long ntf_id { get; set; }
        public Nullable<long> ven_id { get; set; }
        public decimal valorNota { get; set; }
        public DateTime dataDevolucao { get; set; }
    }
}
