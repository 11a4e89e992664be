/*
 * Holds one quote item with product and optional grade identifiers, quantity, unit price,
 * discount, total and a list of grade attributes.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class OrcamentoItemDTO
    {
        public string ump_id { get; set; }
        public long oit_id { get; set; }
        public long orc_id { get; set; }
        public long pro_id { get; set; }
        public string pro_ean { get; set; }
        public string prg_ean { get; set; }
        public long? prg_id { get; set; }
        public string pro_descricao { get; set; }
        public long pro_codigo { get; set; }
        public decimal oit_qtde { get; set; }
        public decimal oit_valorunitario { get; set; }
        public string oit_observacao { get; set; }
        public decimal oit_valortotal { get; set; }
        public decimal oit_desconto { get; set; }
        /// <summary>
        /// A plain int here, while ListaProdutoEstoqueDTO holds the same name as long?.
        /// </summary>
        public int ump_casasdecimais { get; set; }
        /// <summary>
        /// No constructor creates this list, so atributos is null until a caller assigns it.
        /// </summary>
        public List<AtributosGradeProdutoDTO> atributos { get; set; }
    }
}
