/*
 * SQLite-mapped CampoAdicional row, keyed by a caller-supplied cac_id and tied to an emp_id. It
 * holds the type, title, placeholder, default value and select options for one field.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("CampoAdicional")]
    public class CampoAdicional
    {
        [PrimaryKey]
        public long cac_id { get; set; }
        public string cac_model { get; set; }
        public int cac_tipocampo { get; set; }
        public string cac_descricao { get; set; }
        public string cac_nome { get; set; }
        /// <summary>
        /// Nullable, like cac_numeromaximocaracteres, so a field can leave the limit unset instead
        /// of storing zero.
        /// </summary>
        public int? cac_numerocasasdecimais { get; set; }
        public int? cac_numeromaximocaracteres { get; set; }
        public string cac_opcoesselect { get; set; }
        public string cac_placeholder { get; set; }
        public string cac_titulo { get; set; }
        public string cac_valorpadrao { get; set; }
        public int emp_id { get; set; }
    }
}
