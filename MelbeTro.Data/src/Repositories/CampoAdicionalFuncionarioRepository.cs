/*
 * Repository for CampoAdicionalFuncionario entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CampoAdicionalFuncionarioRepository : RepositoryBase<CampoAdicionalFuncionario>
    {
        public CampoAdicionalFuncionarioRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
