/*
 * Repository for IcmsOrigemDestino; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class IcmsOrigemDestinoRepository : RepositoryBase<IcmsOrigemDestino>
    {
        public IcmsOrigemDestinoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
