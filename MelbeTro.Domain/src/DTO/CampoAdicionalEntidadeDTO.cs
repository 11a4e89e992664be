/*
 * Describes one configurable extra field for an entity: its labels, an int field type, options
 * text, numeric limits, default and placeholder text, its grid position and size, a required flag
 * and a block of HTML. It only holds values; how the type code or options string is read is left
 * to the caller.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class CampoAdicionalEntidadeDTO
    {
        public long cac_id { get; set; }
        public string cac_titulo { get; set; }
        public string cac_nome { get; set; }
        public string cac_descricao { get; set; }
        public int cac_tipocampo { get; set; }
        /// <summary>
        /// A single string; this class does not split or parse it into individual options.
        /// </summary>
        public string cac_opcoesselect { get; set; }
        /// <summary>
        /// Both limits are nullable, so null is distinct from 0 and callers must treat an absent
        /// limit separately.
        /// </summary>
        public Nullable<int> cac_numerocasasdecimais { get; set; }
        public Nullable<int> cac_numeromaximocaracteres { get; set; }
        public string cac_placeholder { get; set; }
        public string cac_valorpadrao { get; set; }
        public long identidade { get; set; }
        /// <summary>
        /// linha, coluna and tamanho are plain ints with no range check here; unset values read as
        /// 0.
        /// </summary>
        public int linha { get; set; }
        public int coluna { get; set; }
        public int tamanho { get; set; }
        public bool campoobrigatorio { get; set; }
        public string html { get; set; }
    }
}
