/*
 * Declares a CstIcms listing whose text filter is optional and defaults to null.
 */
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICstIcmsAppService
    {
        IQueryable<CstIcms> Listar(string filtro = null);
    }
}
