/*
 * Plain data holder with settable properties for a customer id, a nullable ntf_id, a DateTime, a
 * name, a number, an int status, a key string and a flag; it has no logic.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class NotaFiscalPdvDTO
    {
        public long ClienteId { get; set; }
        public long? ntf_id { get; set; }
        public DateTime ntf_dataemissao { get; set; }
        public string pes_nome { get; set; }
        public long ntf_numero { get; set; }
        public int ntf_status { get; set; }
        public string ntf_chavenfe { get; set; }
        public bool ntf_docfiscal { get; set; }
    }
}
