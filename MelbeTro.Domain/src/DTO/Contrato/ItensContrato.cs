/*
 * Describes one contract item with its quantity, value, pricing scheme, optional billing cycles,
 * status, three timestamps and its list of DescontoItem discounts.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.Contrato
{
    public class ItensContrato
    {
        public string ItemId { get; set; }
        public string Descricao { get; set; }
        public int Quantidade { get; set; }
        public decimal Valor { get; set; }
        public string EsquemaPrecificacao { get; set; }
        /// <summary>
        /// Not initialized here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<DescontoItem> Descontos { get; set; }
        /// <summary>
        /// Nullable, unlike DescontoItem.CiclosDesconto, so an item may have no cycle count at all.
        /// </summary>
        public int? CiclosCobranca { get; set; }
        public string Status { get; set; }
        public System.DateTime DataInclusao { get; set; }
        public System.DateTime DataAtualizacao { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value reads as DateTime.MinValue rather than null.
        /// </summary>
        public System.DateTime DataExclusao { get; set; }

    }
}
