/*
 * Maps the IcmsUfProduto table, which ties a pro_id and an icm_id to one iup_uf string under an
 * iup_id the caller sets.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("IcmsUfProduto")]
    public class IcmsUfProduto
    {
        [PrimaryKey]
        public long iup_id { get; set; }
        public string iup_uf { get; set; }
        public long pro_id { get; set; }
        public long icm_id { get; set; }
    }
}
