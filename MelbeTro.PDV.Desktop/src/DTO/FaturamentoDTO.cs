/*
 * One billing entry: form and optional condition, account and card ids, value, rcc_nsu, and
 * installment and cheque lists of Pdv DTO types.
 */
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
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
        /// <summary>
        /// Neither list is created here; both start null.
        /// </summary>
        public List<ParcelasPdvDTO> parcelas { get; set; }
        public List<ChequesPdvDTO> cheques { get; set; }
    }
}
