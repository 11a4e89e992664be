/*
 * Filter criteria holder in which every scalar is nullable or a string, so an unset member is
 * null. situacaoCondicional is a list of SituacaoFiltro Key and Value pairs and is itself null
 * until assigned.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class VendaCondicionalFiltroDTO
    {
        public List<SituacaoFiltro> situacaoCondicional { get; set; }
        public long? cli_id { get; set; }
        public long? ven_id { get; set; }
        public DateTime? dataInicial { get; set; }
        public DateTime? dataFinal { get; set; }
        public DateTime? dataRetorno { get; set; }
        public string ven_nome { get; set; }
        public string ean { get; set; }
    }

    public class SituacaoFiltro
    {
        /// <summary>
        /// Key is nullable, so an entry may carry a Value with no Key.
        /// </summary>
        public int? Key { get; set; }
        public string Value { get; set; }
    }
}
