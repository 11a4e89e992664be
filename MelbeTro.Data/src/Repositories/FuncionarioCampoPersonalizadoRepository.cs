/*
 * Repository for FuncionarioCampoPersonalizado entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class FuncionarioCampoPersonalizadoRepository : RepositoryBase<FuncionarioCampoPersonalizado>
    {
        public FuncionarioCampoPersonalizadoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
