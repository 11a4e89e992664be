/*
 * Serves IRespostaLimiteCreditoRepository by inheriting RepositoryBase's generic operations for
 * RespostaLimiteCredito, adding no members of its own.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class RespostaLimiteCreditoRepository : RepositoryBase<RespostaLimiteCredito>, IRespostaLimiteCreditoRepository
    {
        public RespostaLimiteCreditoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
