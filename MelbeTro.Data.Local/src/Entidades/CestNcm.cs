/*
 * Maps the CestNcm table as pairs of cet_id and cen_ncm strings, keyed by a cen_id the caller
 * supplies.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("CestNcm")]
    public class CestNcm
    {
        [PrimaryKey]
        public long cen_id { get; set; }
        public string cet_id { get; set; }
        public string cen_ncm { get; set; }
    }
}
