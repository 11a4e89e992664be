/*
 * Maps the LocalConfigNFe table, which links an lcn_id to a loc_id and holds an environment int,
 * certificate bytes, an optional expiry date and the password string as given.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("LocalConfigNFe")]
    public class LocalConfigNFe
    {
        [PrimaryKey]
        public long lcn_id { get; set; }
        public int lcn_ambienteemissao { get; set; }
        public byte[] lcn_certificadoa1 { get; set; }
        public DateTime? lcn_validadecertificado { get; set; }
        public long loc_id { get; set; }
        public string lcn_senhacertificado { get; set; }
    }
}
