/*
 * Repository for QuestaoLimiteCredito entities that passes the MelbeTroContext to RepositoryBase
 * and adds nothing else.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class QuestaoLimiteCreditoRepository : RepositoryBase<QuestaoLimiteCredito>
    {
        public QuestaoLimiteCreditoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
