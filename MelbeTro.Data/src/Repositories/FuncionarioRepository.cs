/*
 * Repository for Funcionario; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class FuncionarioRepository : RepositoryBase<Funcionario>
    {
        public FuncionarioRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
