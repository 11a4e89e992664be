/*
 * Declares one query listing Localidade entities by city code and description text.
 */
using MelbeTro.Domain.Entities;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ILocalidadeAppService
    {
        IQueryable<Localidade> ListarLocalidade(Int32 codigoCidade, String descricaoLocalidade);
    }
}
