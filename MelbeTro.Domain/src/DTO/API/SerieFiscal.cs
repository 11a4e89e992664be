/*
 * ser_ultimonumemitido is a nullable Int64 while ser_numero is a plain Int32, and
 * ser_emitentedocumento wraps a single non-nullable Int32 key that reads 0 when unset.
 */
using System;

namespace MelbeTro.Domain.DTO.API
{
    public class SerieFiscal
    {
        public Int64 ser_id { get; set; }
        public String mdf_id { get; set; }
        public Int64 loc_id { get; set; }
        public String ser_serie { get; set; }
        public Int64? ser_ultimonumemitido { get; set; }
        public Int32 ser_numero { get; set; }
        public Boolean ser_ativo { get; set; }
        public EmitenteDocumento ser_emitentedocumento { get; set; }
    }

    public class EmitenteDocumento
    {
        public Int32 key { get; set; }
    }
}
