/*
 * Plain data holder for one movement record. It is linked by ctx_id and optionally by ntf_id or
 * prc_id.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class MovimentoCaixaDTO
    {
        public long Id { get; set; }
        public long ctx_id { get; set; }
        /// <summary>
        /// Both are plain ints, and what their values mean is not defined in this class.
        /// </summary>
        public int mvx_tipomovimento { get; set; }
        public int mvx_operacaomovimento { get; set; }
        public decimal mvx_valormovimento { get; set; }
        /// <summary>
        /// ntf_id and prc_id are both nullable, so a record may carry neither, either or both.
        /// </summary>
        public long? ntf_id { get; set; }
        public long? prc_id { get; set; }
        public DateTime mvx_datahoramovimento { get; set; }
    }
}
