/*
 * Lists one employee's additional fields by filtering the repository on fun_id.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;

namespace MelbeTro.Application
{
    public class FuncionarioCampoAdicionalAppService : IFuncionarioCampoAdicionalAppService
    {

        public IQueryable<FuncionarioCampoAdicional> Listar(long codigoFuncionario)
        {
            // A new MelbeTroContext is created on every call and is not disposed here; the
            // returned IQueryable goes to the caller.
            FuncionarioCampoAdicionalRepository cmd = new FuncionarioCampoAdicionalRepository(new MelbeTroContext());

            return cmd.Consultar(f => f.fun_id == codigoFuncionario);
        }

    }
}
