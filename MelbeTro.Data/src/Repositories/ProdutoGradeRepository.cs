/*
 * Repository for ProdutoGrade entities that only hands its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ProdutoGradeRepository : RepositoryBase<ProdutoGrade>
    {
        public ProdutoGradeRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
