/*
 * Declares check-occurrence operations: two Incluir overloads, one of which also takes a
 * checking-account id, a per-check DTO listing, and the reversal of a checking-account movement.
 */
using System.Linq;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IOcorrenciaChequeAppService
    {
        OcorrenciaCheque Incluir(long codigoLocal, OcorrenciaCheque dados);
        OcorrenciaCheque Incluir(long codigoLocal, OcorrenciaCheque dados, long contaCorrenteId);
        IQueryable<OcorrenciaChequeDTO> Listar(long codigoLocal, long chequeId);
        /// <summary>
        /// statusCheque defaults to StatusCheque.AguardandoDeposito when the caller omits it.
        /// </summary>
        void EstornoMovimentoCheque(long idMovimentoContaCorrente, StatusCheque statusCheque = StatusCheque.AguardandoDeposito);
    }
}
