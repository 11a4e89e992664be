/*
 * Holds a sales target for a date range and the per-seller rows used to choose which sellers it
 * covers.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// Meta de venda de um período, aplicada aos vendedores selecionados da lista.
    /// </summary>
    public class MetaVenda
    {
        public long? mtv_id { get; set; }
        public long? ven_id { get; set; }
        public DateTime mtv_datainicial { get; set; }
        public DateTime mtv_datafinal { get; set; }
        public decimal mtv_valor { get; set; }
        public string mtv_observacao { get; set; }
        public List<VendedoresMetas> listaVendedoresMetas { get; set; }
    }

    /// <summary>
    /// One row per seller in the list; selecionado marks the rows taking part, and ven_id is always
    /// set while mtv_id is nullable.
    /// </summary>
    public class VendedoresMetas
    {
        public long? mtv_id { get; set; }
        public long ven_id { get; set; }
        public string pes_nome { get; set; }
        public bool selecionado { get; set; }
        public DateTime mtv_datainicial { get; set; }
        public DateTime mtv_datafinal { get; set; }
        public decimal? mtv_valor { get; set; }
        /// <summary>
        /// Kept apart from mtv_valor and mtv_totalvendido; all three are nullable, so none has a
        /// value unless it is set.
        /// </summary>
        public decimal? valor { get; set; }
        public decimal? mtv_totalvendido { get; set; }
        public string mtv_observacao { get; set; }
    }
}
