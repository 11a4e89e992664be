/*
 * Repository for Empresa; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class EmpresaRepository : RepositoryBase<Empresa>
    {
        public EmpresaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
