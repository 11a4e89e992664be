/*
 * Declares MovimentoContaCorrente operations for a local: recording entries, exits and cash
 * postings, reversing a posting by its code, and listings narrowed by dates, accounts and values.
 * Writes take a DTO.API.MovimentoContaCorrente and return the entity. Most reads return
 * IQueryable, so callers can compose further filters before the query runs.
 */
using MelbeTro.Domain.Entities;
using System;
using System.Linq;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IMovimentoContaCorrenteAppService
    {
        MovimentoContaCorrente IncluirLancamentoCaixa(long codigoLocal, DTO.API.MovimentoContaCorrente caixa);

        MovimentoContaCorrente RegistrarSaida(long codigoLocal, DTO.API.MovimentoContaCorrente saidas);

        MovimentoContaCorrente RegistrarEntrada(long codigoLocal, DTO.API.MovimentoContaCorrente entradas);

        /// <summary>
        /// Takes only the posting code; no local is passed.
        /// </summary>
        MovimentoContaCorrente EstornarLancamento(long codigoLancamento);

        IQueryable<MovimentoContaCorrenteDetalhesDTO> ListarDetalhes(long codigoLancamento);

        /// <summary>
        /// valorInicial, valorFinal, tipoMovimentacao and contas arrive as strings rather than as
        /// numbers or lists.
        /// </summary>
        IQueryable<MovimentoContaDTO> ListarMovimentacao(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal,
                                                                bool mostrarEstornados, long? codigoPessoa = null,
                                                                string valorInicial = null, string valorFinal = null, string tipoMovimentacao = null,
                                                                string contas = null, string filtro = null,
                                                                long? contaGerencial = null);

        /// <summary>
        /// Same filters as ListarMovimentacao, with codigoEmpresa added in front.
        /// </summary>
        IQueryable<MovimentoContaDTO> ListarMovimentacaoNew(long codigoEmpresa, long codigoLocal, DateTime? dataInicial, DateTime? dataFinal,
                                                            bool mostrarEstornados, long? codigoPessoa = null,
                                                            string valorInicial = null, string valorFinal = null, string tipoMovimentacao = null,
                                                            string contas = null, string filtro = null,
                                                            long? contaGerencial = null);

        /// <summary>
        /// Here contaCorrente is required, while consultaContaGerencial and consultaValor may be
        /// null.
        /// </summary>
        IQueryable<LancamentoCaixaDTO> ListarCaixa(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, long contaCorrente, long? consultaContaGerencial, decimal? consultaValor);

        IQueryable<MovimentoContaCorrente> ListarMovimentoContaCorrente(long codigoLocal, long codigoContaCorrente, DateTime? dataInicial);

        /// <summary>
        /// Both dates are required, and the lookup is by account id rather than by local.
        /// </summary>
        MovimentoEntradaSaidaContaCorrenteDTO ListaMovimentoEntradaSaidaContaCorrente(long contaCorrenteId, DateTime dataInicial, DateTime dataFinal);
    }
}
