/*
 * Returns the items of one purchase order as a JSON array. Each item is joined to its product, its
 * optional grid variant, its product's unit of measure and price-list entries. The whole query is
 * one SQL statement built with the order id.
 */
using System.Linq;
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain;
using MelbeTro.Domain.DTO;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class OrdemCompraItemAppService
    {
        private RepositorioBase<OrdemCompraItem> _repositorio = new RepositorioBase<OrdemCompraItem>(new BancoDados());

        public string ListarItensOrdemCompra(long codigoOrdemCompra)
        {
            // A LEFT JOIN on ProdutoGrade keeps items that have no matching grid row, with the
            // prg_ columns left null. The INNER JOIN on ListaPrecoItem matches on pro_id only. An
            // item whose product has no price-list row is dropped, and a product on two lists
            // yields two rows. DISTINCT removes only rows that are equal in every column, so rows
            // whose lpi_valorvenda differs remain. The id is a long, so only digits are formatted
            // into the text.
            var sql = string.Format(@"SELECT DISTINCT OrdemCompraItem.ocp_id,
                                OrdemCompraItem.orc_id,
                                OrdemCompraItem.ocp_quantidade,
                                OrdemCompraItem.prg_id,
                                OrdemCompraItem.ocp_valorun,
                                OrdemCompraItem.ocp_desconto,
                                OrdemCompraItem.ocp_frete,
                                OrdemCompraItem.ocp_valortotal,
                                OrdemCompraItem.pro_id,
                                Produto.pro_codigo,
                                Produto.pro_codigoetiqueta,
                                Produto.pro_referencia,
                                Produto.pro_ean,
                                Produto.pro_descricao,
                                ProdutoGrade.prg_ean,
                                ProdutoGrade.prg_codigoetiqueta,
                                OrdemCompraItem.mgp_descricao,
                                UnidadeMedida.ump_casasdecimais,
                                ListaPrecoItem.lpi_valorvenda,
                                ProdutoGrade.prg_valorvenda
                           FROM OrdemCompraItem
                           JOIN Produto ON (OrdemCompraItem.pro_id = Produto.pro_id)
                            LEFT JOIN ProdutoGrade ON (ProdutoGrade.pro_id = OrdemCompraItem.pro_id AND ProdutoGrade.prg_id = OrdemCompraItem.prg_id)
                            INNER JOIN ListaPrecoItem ON(ListaPrecoItem.pro_id = OrdemCompraItem.pro_id)
                           JOIN UnidadeMedida ON(UnidadeMedida.ump_id = Produto.ump_id)
                           WHERE orc_id = {0}", codigoOrdemCompra);

            var repositorio = new RepositorioBase<OrdemCompraItemDTO>(new BancoDados());
            var listaItens = repositorio.ComandoSql(sql);

            // Json.NET enumerates the queryable while serializing, so the output is a JSON array.
            return JsonConvert.SerializeObject(listaItens.AsQueryable());
        }
    }
}
