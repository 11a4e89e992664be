/*
 * Maps a product row keyed by the caller-supplied pro_id. It holds codes, EAN, descriptions, unit,
 * NCM and flags for grade, scale, service, kit, lot control and own manufacture, plus optional
 * links such as sgp_id, pis_id and trb_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Produto")]
    public class Produto
    {
        [PrimaryKey]
        public long pro_id { get; set; }
        public int? cen_id { get; set; }
        public bool pro_ativo { get; set; }
        public string pro_cnpjfabricante { get; set; }
        public long pro_codigo { get; set; }
        public string pro_codigoetiqueta { get; set; }
        /// <summary>
        /// Lot control and scale relevance are nullable flags, so code reading them must treat null
        /// as a third state.
        /// </summary>
        public bool? pro_controlelote { get; set; }
        public string pro_descricao { get; set; }
        public string pro_ean { get; set; }
        public bool pro_eaninvalido { get; set; }
        public bool? pro_escalanaorelevante { get; set; }
        public string pro_modelo { get; set; }
        public string pro_ncm { get; set; }
        public string pro_referencia { get; set; }
        public bool pro_usagrade { get; set; }
        /// <summary>
        /// A string, matching the string key of UnidadeMedida.
        /// </summary>
        public string ump_id { get; set; }
        public long? mar_id { get; set; }
        public bool pro_servico { get; set; }
        public bool pro_usabalanca { get; set; }
        public long? sgp_id { get; set; }
        public bool pro_kitcomposicao { get; set; }
        public string orm_id { get; set; }
        public long? pis_id { get; set; }
        public bool pro_fabricacaopropria { get; set; }
        public long? trb_id { get; set; }
    }
}
