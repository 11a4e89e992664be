/*
 * Describes one payment entry of an ntf_id with its fpg_ and optional cpg_ details, holding its
 * ParcelaNotaDTO entries in a list that the constructor starts empty.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class NotaFiscalFormaPgtoDTO
    {
        public Int64 nfp_id { get; set; }
        public Int64 ntf_id { get; set; }
        public Int64 fpg_id { get; set; }
        /// <summary>
        /// Nullable, so an entry with no cpg_ link holds null here rather than 0.
        /// </summary>
        public Int64? cpg_id { get; set; }
        public decimal nfp_valor { get; set; }
        public string fpg_descricao { get; set; }
        public string cpg_descricao { get; set; }
        public Int32 fpg_tipopagamento { get; set; }
        public Int32? fpg_tipoavistaaprazo { get; set; }
        public bool fpg_imprimecarne { get; set; }
        public bool fpg_quitacaoantecipacao { get; set; }
        public List<ParcelaNotaDTO> parcelas { get; set; }
        public NotaFiscalFormaPgtoDTO()
        {
            parcelas = new List<ParcelaNotaDTO>();
        }
    }
}
