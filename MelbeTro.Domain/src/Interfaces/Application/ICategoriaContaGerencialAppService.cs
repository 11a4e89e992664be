/*
 * Lists a company's management account categories, optionally filtered.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICategoriaContaGerencialAppService
    {
        IQueryable<CategoriaContaGerencial> ListarTodas(int codigoEmpresa, string filtro = null);
    }
}
