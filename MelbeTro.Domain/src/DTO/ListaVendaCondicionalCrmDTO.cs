/*
 * A row of vnc_ fields plus ven_nome and cli_nome. vnc_prazoretorno and both totals are nullable,
 * while vnc_situacao is a bare int with no range check.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ListaVendaCondicionalCrmDTO
    {

        public long vnc_id { get; set; }
        public string vnc_numero { get; set; }
        public DateTime vnc_datalancamento { get; set; }
        public DateTime? vnc_prazoretorno { get; set; }
        public decimal? vnc_totalitens { get; set; }
        public decimal? vnc_valortotal { get; set; }
        public int vnc_situacao { get; set; }
        public string ven_nome { get; set; }
        public string cli_nome { get; set; }
        public string vnc_telefonecliente { get; set; }
    }
}
