/*
 * A row that pairs ser_ series data with one ntf_numero and mdf_id. Every non-string value is
 * non-nullable.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class NotaFiscalParaInutilizacaoDTO
    {
        public long ser_id { get; set; }
        public long ntf_numero { get; set; }
        public string ser_serie { get; set; }
        public int ser_numero { get; set; }
        public string mdf_id { get; set; }
        public DateTime ntf_datainclusao { get; set; }
    }
}
