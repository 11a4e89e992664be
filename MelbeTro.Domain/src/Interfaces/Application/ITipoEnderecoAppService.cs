/*
 * Lists address types as an IQueryable, with an optional filter string.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITipoEnderecoAppService
    {
        IQueryable<TipoEndereco> ListarTipoEndereco(string filtro = null);
    }
}
