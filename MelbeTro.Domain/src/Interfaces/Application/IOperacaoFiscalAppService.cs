/*
 * Declares fiscal-operation management per location: DTO listings, create and edit from dynamic
 * payloads, inactivation that returns the entity, deletion that reports success as a bool, and a
 * DTO lookup for invoice use.
 */
using System.Linq;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IOperacaoFiscalAppService
    {
        IQueryable<OperacaoFiscalDTO> ListarOperacaoFiscal(long codigoLocal, string filtro = null, bool somenteAtivo = false);
        /// <summary>
        /// tipoEntradaSaida defaults to 0 when the caller omits it.
        /// </summary>
        IQueryable<OperacaoFiscalDTO> ListarOperacoesCompraOuVenda(long codigoLocal, int tipoEntradaSaida = 0, string filtro = null);
        OperacaoFiscal Incluir(long codigoLocal, dynamic OperacaoFiscal);
        OperacaoFiscal Editar(long codigoLocal, dynamic OperacaoFiscal);
        OperacaoFiscal Inativar(long codigoOperacao);
        bool Excluir(long codigoOperacao);
        OperacaoNotaFiscalDTO RetornaOperacaoNotaFiscal(long OperacaoId);
    }
}
