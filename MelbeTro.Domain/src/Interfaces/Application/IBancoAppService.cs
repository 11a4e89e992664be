/*
 * Bank lookups keyed by a string code: list with an optional filter, fetch one, or check one.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IBancoAppService
    {
        IQueryable<Banco> Listar(string filtro = null);
        Banco BuscarPorId(string codigoBanco);
        bool VerificaBanco(string bancoId);
    }
}
