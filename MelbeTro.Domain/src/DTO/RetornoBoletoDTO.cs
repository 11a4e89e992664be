/*
 * Holds flat ban_, pes_, ser_, bol_, prc_ and ctc_ values for one row; the numeric codes
 * bol_motivo and prc_status are plain ints with no mapping in this class.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class RetornoBoletoDTO
    {
        public string ban_id { get; set; }

        public string pes_nome { get; set; }

        public string ser_serie { get; set; }

        public string bol_numero { get; set; }

        public Int32 bol_motivo { get; set; }

        public decimal prc_valor { get; set; }

        public Int32 prc_numeroparcela { get; set; }

        public string ctc_numeroconta { get; set; }

        public Int32 prc_status { get; set; }

        public string ban_descricao { get; set; }

    }
}
