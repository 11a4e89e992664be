/*
 * Repository for ParametrosEmpresa entities; all behaviour comes from RepositoryBase with the
 * context passed through.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ParametrosEmpresaRepository : RepositoryBase<ParametrosEmpresa>
    {
        public ParametrosEmpresaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
