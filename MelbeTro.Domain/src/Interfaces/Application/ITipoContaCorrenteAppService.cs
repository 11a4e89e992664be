/*
 * Contract listing checking-account types with an optional filter, and fetching one by its int
 * code.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITipoContaCorrenteAppService
    {
        IQueryable<TipoContaCorrente> Listar(string filtro = null);

        TipoContaCorrente ListarPorCodigo(int codigoTipoContaCorrente);
    }
}
