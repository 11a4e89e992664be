/*
 * Fulfils ITributacaoPisCofinsRepository by inheriting RepositoryBase's generic operations for
 * TributacaoPisCofins and forwarding the context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TributacaoPisCofinsRepository : RepositoryBase<TributacaoPisCofins>, ITributacaoPisCofinsRepository
    {
        public TributacaoPisCofinsRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
