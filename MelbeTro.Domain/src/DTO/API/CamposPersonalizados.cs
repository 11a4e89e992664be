/*
 * Holds one configurable form element as flat auto-properties with no logic or validation:
 * ordering and grid position (cap_ordem, cap_linha, cap_coluna), display texts, element type, a
 * required flag and an options string.
 */
using System;

namespace MelbeTro.Domain.DTO.API
{
    public class CamposPersonalizados
    {
        public Nullable<long> cap_id { get; set; }

        public int  emp_id { get; set; }

        public int   cap_tipoentidade { get; set; }

        public int cap_ordem { get; set; }

        public string cap_nomeelemento { get; set; }

        public int cap_linha { get; set; }

        public int cap_coluna { get; set; }

        public string cap_label { get; set; }

        public string cap_placeholder { get; set; }

        public string cap_mensagemobrigatorio { get; set; }

        public string cap_tipoelemento { get; set; }

        public bool cap_obrigatorio { get; set; }

        public string cap_options { get; set; }

        /// <summary>
        /// Only cap_id and status are nullable, so an int or bool left out by a deserializer reads
        /// as 0 or false.
        /// </summary>
        public int? status { get; set; }
    }
}
