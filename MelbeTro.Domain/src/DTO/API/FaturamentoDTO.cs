/*
 * Groups fpg_id, three optional ids, a decimal valor and rcc_nsu with lists of Parcelas and
 * Cheques; neither list is created here, so both stay null until assigned.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class FaturamentoDTO
    {
        public long fpg_id { get; set; }
        public long? cpg_id { get; set; }
        public long? nfp_id { get; set; }
        public long? ctc_id { get; set; }
        public decimal valor { get; set; }
        public long? bce_id { get; set; }
        public string rcc_nsu { get; set; }
        public List<Parcelas> parcelas { get; set; }
        public List<Cheques> cheques { get; set; }
    }
}
