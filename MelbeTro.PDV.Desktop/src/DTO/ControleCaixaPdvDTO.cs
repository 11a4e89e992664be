/*
 * Plain data holder with three long ids, the non-nullable ctx_datahoraabertura and
 * ctx_valorabertura, and nullable counterparts for the fechamento fields.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ControleCaixaPdvDTO
    {
        public long ctx_id { get; set; }
        public long pdv_id { get; set; }
        public long usu_id { get; set; }
        public DateTime ctx_datahoraabertura { get; set; }
        public decimal ctx_valorabertura { get; set; }
        /// <summary>
        /// ctx_datahorafechamento, ctx_valorfechamento, valorAposTransferencia and ctx_quebracaixa
        /// are nullable, so null marks them as unset. The non-nullable DateTime and decimal above
        /// fall back to DateTime.MinValue and 0 instead.
        /// </summary>
        public DateTime? ctx_datahorafechamento { get; set; }
        public decimal? ctx_valorfechamento { get; set; }
        public decimal? valorAposTransferencia { get; set; }
        public string ctx_observacao { get; set; }
        public decimal? ctx_quebracaixa { get; set; }
    }
}
