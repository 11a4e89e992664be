/*
 * Declares two NaturezaReceitaEfd queries: one by the cstPis and cstCofins strings, and one by an
 * id.
 */
using MelbeTro.Domain.Entities;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INaturezaReceitaEfdAppService
    {
        IQueryable<NaturezaReceitaEfd> Listar(string cstPis, string cstCofins);
        IQueryable<NaturezaReceitaEfd> ListarDescricao(Int32 natId);
    }
}
