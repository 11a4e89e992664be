/*
 * Detail record for one card receipt, carrying ids with descriptions, the value, posting date,
 * rcc_nsu, an optional ntf_numero and a list of installment lines.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    /// <summary>
    /// DetalhamentoRecebimentoCartaoDTO
    /// </summary>
    public class DetalhementoRecebimentoCartaoDTO
    {
        /// <summary>
        /// Creates an empty parcelas list, so a record with no installments enumerates as empty
        /// instead of null.
        /// </summary>
        public DetalhementoRecebimentoCartaoDTO()
        {
            parcelas = new List<DetalhamentoRecebimentoCartaoParcelaDTO>();
        }

        public int Id { get; set; }
        public long bce_id { get; set; }
        public string bnd_nome { get; set; }
        public long fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        /// <summary>
        /// Nullable, while fpg_id is not.
        /// </summary>
        public long? cpg_id { get; set; }
        public string cpg_descricao { get; set; }
        public decimal rcc_valor { get; set; }
        public DateTime rcc_datalancamento { get; set; }
        public string rcc_nsu { get; set; }
        public long? ntf_numero { get; set; }
        public List<DetalhamentoRecebimentoCartaoParcelaDTO> parcelas { get; set; }
    }
}
