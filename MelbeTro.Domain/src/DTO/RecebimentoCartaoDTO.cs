/*
 * Holds one rcc_ entry with a loc_id, optional ntf_ and prc_ links, a bce_id, and the bnd_id and
 * bnd_nome fields.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class RecebimentoCartaoDTO
    {
        public Int64 rcc_id { get; set; }

        public Int64 loc_id { get; set; }

        /// <summary>
        /// ntf_id and prc_id are both nullable; the class lets either, both or neither be set.
        /// </summary>
        public Int64? ntf_id { get; set; }

        public Int64? prc_id { get; set; }

        public Int64 bce_id { get; set; }

        public Int32 rcc_parcelarecebimento { get; set; }

        public Decimal rcc_valor { get; set; }

        public string rcc_nsu { get; set; }

        public DateTime rcc_previsaorecebimento { get; set; }

        /// <summary>
        /// Non-nullable bool, so an unset value reads false.
        /// </summary>
        public Boolean rcc_conciliado { get; set; }
     
        //Dados Bandeira
        public Int32 bnd_id { set; get; }

        public string bnd_nome { set; get; }


    }
}
