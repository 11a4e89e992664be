/*
 * Declares listing Logradouro entities with an optional city code and adding one from its
 * description alone.
 */
using MelbeTro.Domain.Entities;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ILogradouroAppService
    {
        IQueryable<Logradouro> ListarLogradouro(Int64? codigoCidade, String descricaoLogradouro);
        Logradouro Incluir(string descricaoLogradouro);
    }
}
