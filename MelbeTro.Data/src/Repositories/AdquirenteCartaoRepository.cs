/*
 * Repository for AdquirenteCartao; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class AdquirenteCartaoRepository : RepositoryBase<AdquirenteCartao>
    {
        public AdquirenteCartaoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
