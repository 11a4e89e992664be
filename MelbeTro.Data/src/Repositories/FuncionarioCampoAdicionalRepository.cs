/*
 * Repository for FuncionarioCampoAdicional entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class FuncionarioCampoAdicionalRepository : RepositoryBase<FuncionarioCampoAdicional>
    {
        public FuncionarioCampoAdicionalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
