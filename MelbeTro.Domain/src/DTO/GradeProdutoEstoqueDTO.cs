/*
 * One row keyed by prg_id, with nullable quantities and prices plus attribute and image lists.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class GradeProdutoEstoqueDTO
    {
        public Int64 prg_id { get; set; }
        public string ean { get; set; }
        public Decimal? qtdEstoque { get; set; }
        public Decimal? qtdPedido { get; set; }
        public Decimal? qtdCondicional { get; set; }
        public Decimal? qtdPrevisao { get; set; }
        public Decimal? precoVendaMaximo { get; set; }
        public Decimal? precoVendaMinimo { get; set; }
        public Decimal? precoVenda { get; set; }
        /// <summary>
        /// No constructor creates these two lists, so both stay null until assigned and must be
        /// null-checked before enumerating.
        /// </summary>
        public List<AtributosGradeProdutoDTO> atributos { get; set; }
        public List<ImagemProdutoDTO> imagens { get; set; }
    }
}
