/*
 * Declares one parameterless listing of ParametroOperacao entities.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IParametroOperacaoAppService
    {
        IQueryable<ParametroOperacao> ListarParametroOperacao();
    }
}
