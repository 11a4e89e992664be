/*
 * Per-location NF-e settings: an A1 certificate as bytes with its password and expiry, the
 * emission environment and type, the contingency time and reason, and separate production and
 * homologation values for NSU monitoring and NFC-e tokens.
 */
using System;

namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class LocalConfigNFeDTO
    {

        public long lcn_id { get; set; }
        public long loc_id { get; set; }
        /// <summary>
        /// The certificate bytes and their password travel together in this one object.
        /// </summary>
        public byte[] lcn_certificadoa1 { get; set; }
        public string lcn_senhacertificado { get; set; }
        public DateTime? lcn_validadecertificado { get; set; }
        public int lcn_ambienteemissao { get; set; }
        public int lcn_tipoemissao { get; set; }
        public DateTime? lcn_datahoracontingencia { get; set; }
        public string lcn_motivocontingencia { get; set; }
        public string lcn_monitoramentonsuproducao { get; set; }
        public string lcn_monitoramentonsuhomologacao { get; set; }
        public string lcn_tokenibpt { get; set; }
        /// <summary>
        /// Production and homologation each get an id and token pair; the four fields are
        /// independent strings.
        /// </summary>
        public string lcn_idtokennfceprod { get; set; }
        public string lcn_tokennfceprod { get; set; }
        public string lcn_idtokennfcehom { get; set; }
        public string lcn_tokennfcehom { get; set; }

    }
}
