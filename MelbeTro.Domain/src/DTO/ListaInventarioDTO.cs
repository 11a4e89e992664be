/*
 * A summary row for one inv_ record with usu_nome and four decimal quantities.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ListaInventarioDTO
    {
        public long inv_id { get; set; }
        public int inv_numero { get; set; }
        public string usu_nome { get; set; }
        public string inv_descricao { get; set; }
        public DateTime inv_datainclusao { get; set; }
        public DateTime? inv_conclusao { get; set; }
        public string inv_observacoes { get; set; }
        public decimal qtdeEstoque { get; set; }
        public decimal qtdeEstoqueAnterior { get; set; }
        /// <summary>
        /// qtdeFalta and qtdeSobra are stored values. Nothing here derives them from qtdeEstoque
        /// and qtdeEstoqueAnterior.
        /// </summary>
        public decimal qtdeFalta { get; set; }
        public decimal qtdeSobra { get; set; }
    }
}
