/*
 * One line of a vnc_ record, holding product fields, quantities and an atributos list. Unlike the
 * other list-bearing DTOs here, it has no constructor, so atributos stays null until assigned.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class VendaCondicionalItemDTO
    {
        public long vci_id { get; set; }
        public long vnc_id { get; set; }
        public long pro_id { get; set; }
        public long pro_codigo { get; set; }
        public string pro_ean { get; set; }
        public string prg_ean { get; set; }
        public string pro_referencia { get; set; }
        public string pro_descricao { get; set; }
        public string pro_modelo { get; set; }
        public long? prg_id { get; set; }
        public int vci_sequencia { get; set; }
        public decimal vci_quantidade { get; set; }
        public decimal vci_valorun { get; set; }
        /// <summary>
        /// A decimal, like vci_quantidade, so both can hold fractional values.
        /// </summary>
        public decimal vci_devolvido { get; set; }
        public List<AtributosGradeProdutoDTO> atributos { get; set; }
    }
}
