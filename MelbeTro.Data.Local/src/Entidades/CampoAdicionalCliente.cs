/*
 * SQLite row that places a field, referenced by its cac_id, on a layout by line, column and size.
 * It also holds HTML and a required flag and is keyed by a caller-supplied cal_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("CampoAdicionalCliente")]
    public class CampoAdicionalCliente
    {
        [PrimaryKey]
        public long cal_id { get; set; }
        public long cac_id { get; set; }
        public bool cal_campoobrigatorio { get; set; }
        public int cal_coluna { get; set; }
        public string cal_html { get; set; }
        public int cal_linha { get; set; }
        public int cal_tamanho { get; set; }
    }
}
