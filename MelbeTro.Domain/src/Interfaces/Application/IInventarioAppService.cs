using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IInventarioAppService
    {
        /// <summary>
        /// Gera Inventario de Estoque
        /// </summary>
        void InventarioEstoque();

        /// <summary>
        /// Per-location variant of the inventory run.
        /// </summary>
        void Inventario(long localId);

        /// <summary>
        /// Month, year and product are optional filters on the stock listing.
        /// </summary>
        IQueryable<ProdutoDTO> ListarEstoque(long codigoLocal, int? mes, int? ano, long? codigoProduto);

        /// <summary>
        /// Takes an untyped inventory payload.
        /// </summary>
        ProdutoEstoque IncluirEstoque(dynamic inventario);

        /// <summary>
        /// Alternate version of IncluirEstoque with the same untyped payload.
        /// </summary>
        ProdutoEstoque IncluirEstoqueNew(dynamic inventario);

        /// <summary>
        /// Grid code is nullable, so products without a grid can be queried.
        /// </summary>
        IQueryable<ListaProdutoEstoqueDTO> ListaProdutoCodigo(int codigoEmpresa, long codigoLocal, long codigoProduto, long? produtoCodigoGrade);

        #region "Inventário"
        /// <summary>
        /// Lista os dados de um inventário
        /// </summary>
        ListaInventarioDTO DadosInventario(long codigoLocal, long inventarioId);

        /// <summary>
        /// Lista todos os itens inventariados
        /// </summary>
        IQueryable<ListaInventarioItensDTO> ListarItens(int codigoEmpresa, long codigoLocal, long inventarioId, string filtro = null, string ordem = null, int? pagina = null,
                                                        int? nroRegistros = null);

        /// <summary>
        /// Retorna o total de registros da listagem
        /// </summary>
        int TotalRegistrosListarItens(int codigoEmpresa, long codigoLocal, long inventarioId, string filtro = null);

        /// <summary>
        /// Lista o log de contagem dos itens inventariados
        /// </summary>
        IQueryable<LogInventarioContagemDTO> LogContagemItens(int codigoEmpresa, long codigoLocal, long inventarioId, string filtro = null, string ordem = null, int? pagina = null,
                                                              int? nroRegistros = null);

        /// <summary>
        /// Retorna o total de registros da listagem
        /// </summary>
        int TotalRegistrosLogContagemItens(int codigoEmpresa, long codigoLocal, long inventarioId, string filtro = null);

        /// <summary>
        /// Lista todos os inventarios
        /// </summary>
        IQueryable<ListaInventarioDTO> Listar(long codigoLocal, string filtro = null, DateTime? dataInclusao = null, DateTime? dataConclusao = null, string ordem = null, 
                                              int? pagina = null, int? nroRegistros = null);

         /// <summary>
        /// Retorna o total de registros da listagem
        /// </summary>
        int TotalRegistros(long codigoLocal, string filtro = null, DateTime? dataInclusao = null, DateTime? dataConclusao = null);

        /// <summary>
        /// Inclui um novo inventario
        /// </summary>
        Inventario Incluir(long codigoLocal, long usuarioId, Inventario inventario);

        /// <summary>
        /// Edita um inventario
        /// </summary>
        Inventario Editar(long codigoLocal, Inventario inventario);

        /// <summary>
        /// Exclui um inventario
        /// </summary>
        bool Excluir(long codigoLocal, long inventarioId);

        /// <summary>
        /// Carrega os produtos para o inventário
        /// </summary>
        bool CarregarProdutosInventario(int codigoEmpresa, long codigoLocal, long inventarioId, long? marcaId = null, long? grupoProdutoId = null, long? subgrupoProdutoId = null);

        /// <summary>
        /// Inclui um item ao inventário
        /// </summary>
        InventarioItem AdicionarItem(int codigoEmpresa, long codigoLocal, long usuarioId, MelbeTro.Domain.DTO.API.InventarioItem item);

        /// <summary>
        /// Edita um item inventariado
        /// </summary>
        InventarioItem ModificarItem(long codigoLocal, long usuarioId, MelbeTro.Domain.DTO.API.InventarioItem item);

        /// <summary>
        /// Exclui um item do inventario
        /// </summary>
        bool RemoverItem(long codigoLocal, long itemInventarioId);

        /// <summary>
        /// Realiza a finalização do inventário atualizando o estoque
        /// </summary>
        Inventario Finalizar(long codigoLocal, long inventarioId);
        
        /// <summary>
        /// Lista estoque  de um produto
        /// </summary>
        ListaProdutoEstoqueDTO ListaProdutoCodigoDTO(int codigoEmpresa, long codigoLocal, long codigoProduto, long? produtoCodigoGrade = null);

        #endregion
    }
}
