/*
 * Declares an unfiltered listing of operation parameter values as IQueryable.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IValorParametroOperacaoAppService
    {
        IQueryable<ValorParametroOperacao> ListarValorParametroOperacao();
    }
}
