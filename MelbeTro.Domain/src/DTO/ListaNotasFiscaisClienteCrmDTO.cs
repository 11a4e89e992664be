/*
 * A row of ntf_ header fields. ntf_totalnota may be null, and ntf_docfiscal reads false when it is
 * not set.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ListaNotasFiscaisClienteCrmDTO
    {
        public long ntf_numero { get; set; }
        public DateTime ntf_dataemissao { get; set; }
        public long pes_id { get; set; }
        public decimal? ntf_totalnota { get; set; }
        public string mdf_id { get; set; }
        public bool ntf_docfiscal { get; set; }
    }
}
