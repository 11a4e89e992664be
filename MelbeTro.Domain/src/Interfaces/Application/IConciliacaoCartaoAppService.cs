/*
 * Declares a ConciliacaoCartaoDTO listing by local, nullable dates and tipo. It also declares
 * applying a dynamic conciliacao for a user and a local.
 */
using System;
using System.Linq;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IConciliacaoCartaoAppService
    {
        IQueryable<ConciliacaoCartaoDTO> ListarMovimentacao(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, int? tipoMovimentacao);
        bool EfetuarConciliacao(dynamic conciliacao, long idUsuario, long codigoLocal);
    }
}
