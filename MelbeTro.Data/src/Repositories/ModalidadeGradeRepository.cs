/*
 * Repository for ModalidadeGrade entities; all behaviour comes from RepositoryBase over the
 * supplied MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ModalidadeGradeRepository : RepositoryBase<ModalidadeGrade>
    {
        public ModalidadeGradeRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
