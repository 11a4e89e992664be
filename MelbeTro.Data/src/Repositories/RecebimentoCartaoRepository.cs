/*
 * Repository for RecebimentoCartao entities, built wholly on RepositoryBase with the
 * MelbeTroContext passed through.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class RecebimentoCartaoRepository : RepositoryBase<RecebimentoCartao>
    {
        public RecebimentoCartaoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
