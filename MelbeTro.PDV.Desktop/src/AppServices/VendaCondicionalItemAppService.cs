/*
 * Saves, reads, deletes and marks returns on conditional-sale items in the local database.
 * IncluirOuEditar updates items that carry an Id and inserts the rest with a running sequence
 * number. Buscar joins items to product and optional grade data, adds grade descriptions, and
 * returns the list as JSON. The delete and return methods each act by one numeric key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Data.Local;
using MelbeTro.PDV.Desktop.DTO;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class VendaCondicionalItemAppService
    {
        private RepositorioBase<VendaCondicionalItem> _repositorioItemVendaCondicional = new RepositorioBase<VendaCondicionalItem>(new Data.Local.BancoDados());

        /// <summary>
        /// Items are processed in vci_sequencia order, and the saved entities come back in that
        /// order. An item with an Id is reloaded, and only its quantity, returned amount and unit
        /// price are overwritten.
        /// </summary>
        public List<VendaCondicionalItem> IncluirOuEditar(int codigoVenda, List<VendaCondicionalItemPdvDTO> dados, long? idVendaCondicional)
        {
            var itens = new List<VendaCondicionalItem>();
            // An existing item resets this to its own sequence, and the increment below moves it
            // one past, so new items follow it. Example: existing items 1 and 2 followed by a new
            // item give the new item 3. New items on their own get 1, 2 and 3, whatever their
            // vci_sequencia says.
            int seqVenda = 1;

            foreach (var item in dados.OrderBy(s => s.vci_sequencia))
            {
                if (item.Id != null)
                {
                    var itemVenda = _repositorioItemVendaCondicional.BuscarPorId(item.Id.Value);
                    itemVenda.vci_quantidade = item.vci_quantidade;
                    itemVenda.vci_devolvido = item.vci_devolvido;
                    itemVenda.vci_valorun = item.vci_valorun;
                    itens.Add(_repositorioItemVendaCondicional.Editar(itemVenda));
                    seqVenda = item.vci_sequencia;
                }
                else
                {
                    // The new row is numbered with seqVenda, not with the DTO's own sequence.
                    itens.Add(_repositorioItemVendaCondicional
                        .Incluir(new Data.Local.Entidades.VendaCondicionalItem(
                            codigoVenda,
                            item.pro_id,
                            item.prg_id,
                            seqVenda,
                            item.vci_quantidade,
                            item.vci_valorun,
                            item.vci_devolvido,
                            idVendaCondicional,
                            item.vci_id
                        )));
                }

                seqVenda++;
            }

            return itens;
        }

        /// <summary>
        /// Deletes by VendaCondicionalId, while ExcluirVncId deletes by vnc_id. Both return true
        /// without checking what the command affected.
        /// </summary>
        public bool Excluir(int codigoVenda)
        {
            string sqlExclusao = "DELETE from VendaCondicionalItem where VendaCondicionalId =" + codigoVenda;
            _repositorioItemVendaCondicional.ComandoSql(sqlExclusao);
            return true;
        }

        public bool ExcluirVncId(int codigoVenda)
        {
            string sqlExclusao = "DELETE from VendaCondicionalItem where vnc_id =" + codigoVenda;
            _repositorioItemVendaCondicional.ComandoSql(sqlExclusao);
            return true;
        }

        public string Buscar(int codigoVenda)
        {
            RepositorioBase<VendaCondicionalItemPdvDTO> repositoioVenda = new RepositorioBase<VendaCondicionalItemPdvDTO>(new Data.Local.BancoDados());
            // Each row carries the item and product columns and the grade EAN, which is null for
            // items without a grade because of the LEFT JOIN. It also carries valorTotal as
            // quantity times unit price, e.g. 3 × 10.50 = 31.50.
            var sql = string.Format(
                @"select vci.*,prd.pro_descricao as pro_descricao,prd.pro_codigo as pro_codigo,
                            prd.pro_ean as pro_ean,prg.prg_ean, prd.pro_referencia as pro_referencia, 
                            vci.vci_quantidade * vci.vci_valorun as valorTotal  
                         FROM VendaCondicionalItem vci 
                         JOIN Produto prd on (prd.pro_id == vci.pro_id) 
                         LEFT JOIN ProdutoGrade prg on (vci.prg_id == prg.prg_id)
                         WHERE vci.vnc_id = {0}", codigoVenda);

            var itens = repositoioVenda.ComandoSql(sql);
            var repositorioModalidade = new RepositorioBase<ModalidadeGrade>(new Data.Local.BancoDados());

            foreach (var item in itens)
            {
                // Each graded item costs one more query. Its modality descriptions are joined with
                // " | ", so "Azul" and "M" give "Azul | M".
                if (item.prg_id.HasValue)
                {
                    string sqlGrade = @"SELECT ModalidadeGrade.mgp_descricao
                                             FROM ModalidadeGrade
                                             LEFT JOIN ProdutoModalidadeGrade ON (ModalidadeGrade.mgp_id = ProdutoModalidadeGrade.mgp_id)
                                             WHERE ProdutoModalidadeGrade.prg_id = " + item.prg_id;

                    var grades = repositorioModalidade.ComandoSql(sqlGrade);
                    foreach (var classe in grades)
                    {
                        if (string.IsNullOrEmpty(item.grade))
                        {
                            item.grade = classe.mgp_descricao;
                        }
                        else
                        {
                            item.grade = item.grade + " | " + classe.mgp_descricao;
                        }
                    }
                }
            }

            return JsonConvert.SerializeObject(itens);
        }

        /// <summary>
        /// Replaces the returned quantity with the given value instead of adding to it, and always
        /// returns true.
        /// </summary>
        public bool DevolverItem(int codigoProdutoVenda, int quantidadeDevolver)
        {
            var itemVenda = _repositorioItemVendaCondicional.BuscarPorId(codigoProdutoVenda);
            itemVenda.vci_devolvido = quantidadeDevolver;
            _repositorioItemVendaCondicional.Editar(itemVenda);
            return true;
        }

    }
}
