/*
 * Repository for CstPisCofins; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CstPisCofinsRepository : RepositoryBase<CstPisCofins>
    {
        public CstPisCofinsRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
