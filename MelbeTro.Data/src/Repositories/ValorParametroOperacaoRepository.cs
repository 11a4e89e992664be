/*
 * Fulfils IValorParametroOperacaoRepository by inheriting RepositoryBase's lookups, queries and
 * saves for ValorParametroOperacao unchanged.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class ValorParametroOperacaoRepository : RepositoryBase<ValorParametroOperacao>, IValorParametroOperacaoRepository
    {
        public ValorParametroOperacaoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
