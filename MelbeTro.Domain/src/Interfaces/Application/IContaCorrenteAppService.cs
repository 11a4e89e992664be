/*
 * Declares ContaCorrente operations. These cover create, edit and remove through the
 * API.ContaCorrente DTO, and several IQueryable listings of ContaCorrenteDTO scoped by empresa and
 * local. Balance work goes through SaldosContaCorrente, ConsultarSaldo,
 * BuscarSaldoAnteriorContaCorrente and ReprocessarSaldoContaCorrentes, which take an account
 * together with a date or a range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;
using API = MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IContaCorrenteAppService
    {
        /// <summary>
        /// Returns the SaldosContaCorrente created for the given account, timestamp and value.
        /// </summary>
        SaldosContaCorrente IncluirSaldosContaCorrente(long codigoContaCorrente, DateTime dataHoraSaldo, decimal saldoContaCorrente);
        /// <summary>
        /// Returns void, so callers get no count of the saldos affected from the start date on.
        /// </summary>
        void removerSaldoContaCorrente(long contaCorrenteId, DateTime dataInicialExcluir);
        /// <summary>
        /// Takes no arguments and returns nothing, so its effect depends entirely on the
        /// implementation.
        /// </summary>
        void ContaCorrente();
        void MontarSaldoContaCorrente(long codigoContaCorrente);
        IQueryable<ContaCorrenteDTO> RetornaSaldoPdv(int codigoEmpresa, long codigoLocal, long contaCorrenteId);

        IQueryable<ContaCorrenteDTO> Listar(long codigoUsuario, int codigoEmpresa, long codigoLocal, string filtro = null);

        IQueryable<ContaCorrenteDTO> ListarAtivos(int codigoEmpresa, long codigoLocal, string filtro = null);
        IQueryable<ContaCorrenteDTO> AtivosTipoConta(int codigoEmpresa, long codigoLocal, int tipoConta, string filtro = null);

        IQueryable<ContaCorrenteDTO> ListarContaCorrente(int codigoEmpresa, long codigoLocal, string filtro = null);

        IQueryable<API.Usuario> UsuariosPermissaoSaldo(long codigoContaCorrente);

        IQueryable<ContaCorrenteSaldosDTO> ListarSaldoContaCorrente(long codigoUsuario, int codigoEmpresa, long codigoLocal, int tipoLancamento);

        ContaCorrente ListarContaCorrentePorCodigo(int codigoEmpresa, long codigoContaCorrente);
        ContaCorrente Incluir(int codigoEmpresa, long codigoLocal, API.ContaCorrente contaCorrente);
        ContaCorrente Editar(int codigoEmpresa, long codigoLocal, API.ContaCorrente contaCorrente);
        bool Excluir(long codigoContaCorrente);
        ContaCorrente Buscar(int codigoEmpresa, long codigoContaCorrente);
        IEnumerable<ContaCorrente> BuscarContaCorrente(string descricaoContaCorrente);
        /// <summary>
        /// Both dates are nullable, so a range open at either end can be passed.
        /// </summary>
        decimal ConsultarSaldo(long codigoLocal, long contaCorrente, DateTime? dataInicial, DateTime? dataFinal);

        ContaCorrente InativarContaCorrente(long idContaCorrente);

        IQueryable<ContaCorrenteDTO> ListarContasParaTransferencia(int codigoEmpresa, long codigoLocal, long? codigoContaCorrente, string filtro = null);

        /// <summary>
        /// Unlike the other members here, this one takes the account as a string rather than a
        /// long. The conta gerencial filter is optional and defaults to null, and the decimal?
        /// return allows a null result.
        /// </summary>
        decimal? BuscarSaldoAnteriorContaCorrente(int codigoEmpresa, long codigoLocal, DateTime dataLancamento, string contaCorrente, long? contaGerencial = null);
        /// <summary>
        /// The contas string is optional and defaults to null. The bool result reports the outcome.
        /// </summary>
        bool ReprocessarSaldoContaCorrentes(long codigoLocal, DateTime dataInicial, string contas = null);
    }
}
