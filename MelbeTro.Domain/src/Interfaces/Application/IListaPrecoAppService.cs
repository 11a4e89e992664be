using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IListaPrecoAppService
    {
        /// <summary>
        /// Retorna a lista de itens que serão importados
        /// </summary>
        List<ListaPrecoItemDTO> RetornaListaPrecoImportar(long codigoEmpresa, long listaPrecoOrigemId, long listaPrecoDestinoId, long? marcaId = null, long? grupoId = null,
                                                                   long? subGrupoId = null, string filtroAdicional = null);

        /// <summary>
        /// Atualiza a lista de preço conforme os parametros passados
        /// </summary>
        bool AtualizarPrecosProdutos(long codigoEmpresa, long listaPrecoId, TipoAtualizacaoPreco tipoAtualizacaoPreco, decimal reajustarValor, long? marcaId = null,
                                     long? grupoId = null, long? subGrupoId = null, string filtroAdicional = null);

        /// <summary>
        /// Importa os produtos para a nova lista, respeitando os filtros passados
        /// </summary>
        bool ImportarProdutos(long codigoEmpresa, long listaPrecoOrigemId, long listaPrecoDestinoId, long? marcaId = null, long? grupoId = null,
                                                                   long? subGrupoId = null, string filtroAdicional = null);

        /// <summary>
        /// Retorna a quantidade de produtos que possivelmente será importado
        /// </summary>
        int QuantidadeProdutosImportar(long codigoEmpresa, long listaPrecoOrigemId, long? listaPrecoDestinoId = null, long? marcaId = null, long? grupoId = null,
                                                                   long? subGrupoId = null, string filtroAdicional = null);

        /// <summary>
        /// Lista as listas de preço de um local
        /// </summary>
        RetornoHttp<ListaPreco> ListarListaPreco(int codigoEmpresa, long? codigoLocal, long? codigoCliente, long? codigoVendedor, DateTime? dataInicial, DateTime? dataFinal,
                                                 int pagina, int nroRegistros, string ordem, string filtro = null);

        /// <summary>
        /// Retorna a lista de preço de uma determinada empresa (id), informado pelo local (id)
        /// </summary>
        RetornoHttp<ListaPreco> RetornaListaPrecoEmpresa(int codigoEmpresa, string filtro, long? ocultarListaId = null);

        /// <summary>
        /// retorna a lista de preço
        /// </summary>
        ListaPrecoDTO ListaPreco(long codigoLista);

        /// <summary>
        /// Incluir uma tabela de preço 
        /// </summary>
        ListaPreco Incluir(int codigoEmpresa, long codigoLocal, dynamic listaPreco);

        /// <summary>
        /// Alterar uma tabela de preço
        /// </summary>
        ListaPreco Editar(long codigoLocal, dynamic listaPreco);

        /// <summary>
        /// Consulta as listas de preço ativa
        /// </summary>
        IQueryable<ListaPreco> ConsultarListaPadrao(int codigoEmpresa);

        /// <summary>
        /// Consulta uma determinada lista de preço
        /// </summary>
        IQueryable<ListaPrecoItemDTO> ListarListaPrecoProduto(int codigoEmpresa, long codigoProduto);

        /// <summary>
        /// Consulta preico alternativo de uma determinada lista de preço
        /// </summary>
        IQueryable<ListaPrecoPadraoItemDTO> ListarPrecoPadraoProduto(int codigoEmpresa, long codigoProduto);

        /// <summary>
        /// Consulta as listas de preço da empresa
        /// </summary>
        IQueryable<ListaPreco> ConsultarListaEmpresa(int codigoEmpresa);

        /// <summary>
        /// Consulta uma determinada lista de preço
        /// </summary>
        IQueryable<ListaPrecoItemDTO> ConsultarListaPreco(int codigoEmpresa, long codigoProduto);

        /// <summary>
        /// Consulta todas as lista de preço
        /// </summary>
        IQueryable<ListaPrecoItemDTO> ListarTodasListaPreco(int codigoEmpresa, long codigoLocal);

        /// <summary>
        /// Verifica lista padrão
        /// </summary>
        IQueryable<ListaPrecoItemDTO> VerificarListaPadrao(int codigoEmpresa, long codigoLocal);

        /// <summary>
        /// Prospecta as listas de preço de um determinado produto
        /// </summary>
        IQueryable<ListaPreco> ListasPrecoProduto(int codigoEmpresa, long codigoProduto);

        /// <summary>
        /// Consulta uma determinada lista de preço com grade
        /// </summary>
        IQueryable<ListaPrecoItemDTO> ListarListaPrecoProdutoComGrade(int codigoEmpresa, long codigoLocal, long codigoProduto, long? codigoProdutoGrade = null, long? codigoOperacaoFiscal = null);

        /// <summary>
        /// Consulta preico alternativo de uma determinada lista de preço com grade
        /// </summary>
        IQueryable<ListaPrecoPadraoItemDTO> ListarPrecoPadraoProdutoComGrade(int codigoEmpresa, long codigoProduto, long? codigoProdutoGrade = null);
    }
}
