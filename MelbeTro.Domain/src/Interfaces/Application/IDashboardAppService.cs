/*
 * Declares dashboard queries in four groups: venda, compra, estoque and receita/despesa. Each
 * method takes codigoEmpresa and a locais string and returns an IQueryable of a Dashboard DTO, so
 * nothing runs until the caller enumerates. Estoque queries take marca, grupo and subgrupo filter
 * strings instead of dates. Receita/despesa queries add a tipoConta string.
 */
using MelbeTro.Domain.DTO.Dashboard;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IDashboardAppService
    {
        /// <summary>
        /// Unlike the other venda queries, the daily series takes non-nullable dates, so callers
        /// must supply both bounds.
        /// </summary>
        IQueryable<VendaLiquidaDiariaDTO> ListarVendaLiquidaDiaria(int codigoEmpresa, string locais, DateTime dataInicial, DateTime dataFinal);
        IQueryable<TotalizadoresVendaDTO> ListarTotalizadoresVenda(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal);
        IQueryable<PessoaFisicaJuridicaDTO> ListarPessoaFisicaJuridica(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal);
        IQueryable<VendaLiquidaVendedoresDTO> ListarVendedoresVendaLiquida(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal);
        IQueryable<VendaLiquidaCidadesDTO> ListarVendaLiquidaCidades(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal);
        IQueryable<VendaLiquidaClientesDTO> ListarVendaLiquidaClientes(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal);

        IQueryable<TotalizadoresCompraDTO> ListarTotalizadoresCompra(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal);
        /// <summary>
        /// Like the daily venda series, the daily compra series needs both dates, while the other
        /// compra queries accept null bounds.
        /// </summary>
        IQueryable<CompraLiquidaDiariaDTO> ListarCompraLiquidaDiaria(int codigoEmpresa, string locais, DateTime dataInicial, DateTime dataFinal);
        IQueryable<CompraLiquidaFornecedoresDTO> ListarFornecedoresCompraLiquida(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal);
        IQueryable<CompraLiquidaCidadesDTO> ListarCompraLiquidaCidades(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal);

        /// <summary>
        /// Estoque queries take no dates. All three filter strings are required parameters, though
        /// a null string can still be passed.
        /// </summary>
        IQueryable<TotalizadoresEstoqueDTO> ListarTotalizadoresEstoque(int codigoEmpresa, string locais, string filtroMarca, string filtroGrupo, string filtroSubgrupo);
        IQueryable<EstoqueGrupoDTO> ListarEstoqueGrupo(int codigoEmpresa, string locais, string filtroMarca, string filtroGrupo, string filtroSubgrupo);
        IQueryable<EstoqueMarcaDTO> ListarEstoqueMarca(int codigoEmpresa, string locais, string filtroMarca, string filtroGrupo, string filtroSubgrupo);
        IQueryable<EstoqueProdutoDTO> ListarEstoqueProduto(int codigoEmpresa, string locais, string filtroMarca, string filtroGrupo, string filtroSubgrupo);

        /// <summary>
        /// Every receita/despesa query has nullable dates and a tipoConta string, the same shape
        /// across daily, annual and grouped results.
        /// </summary>
        IQueryable<TotalizadoresReceitaDespesaDTO> ListarTotalizadoresRecDesp(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal, string tipoConta);
        IQueryable<ReceitaDespesaPeriodoDTO> ListarRecDespDiaria(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal, string tipoConta);
        IQueryable<ResultadoTipoContaDTO> ListarResultadoTipoConta(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal, string tipoConta);
        IQueryable<ResultadoCategoriaDTO> ListarResultadoCategoria(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal, string tipoConta);
        IQueryable<ResultadoContaGerencialDTO> ListarResultadoContaGerencial(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal, string tipoConta);
        /// <summary>
        /// Shares ReceitaDespesaPeriodoDTO with ListarRecDespDiaria, so both results have the same
        /// DTO shape.
        /// </summary>
        IQueryable<ReceitaDespesaPeriodoDTO> ListarRecDespAnual(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal, string tipoConta);
    }
}
