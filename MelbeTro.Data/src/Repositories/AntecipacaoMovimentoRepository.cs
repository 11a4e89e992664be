/*
 * Repository for AntecipacaoMovimento; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class AntecipacaoMovimentoRepository : RepositoryBase<AntecipacaoMovimento>
    {
        public AntecipacaoMovimentoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
