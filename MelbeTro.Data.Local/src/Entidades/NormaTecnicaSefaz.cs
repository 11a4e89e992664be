/*
 * Maps the NormaTecnicaSefaz table: an nts_id the caller sets, with description, model and UF
 * strings.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("NormaTecnicaSefaz")]
    public class NormaTecnicaSefaz
    {
        [PrimaryKey]
        public int nts_id { get; set; }
        public string nts_descricao { get; set; }
        public string nts_modelo { get; set; }
        public string nts_uf { get; set; }
    }
}
