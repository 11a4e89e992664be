/*
 * Repository for CamposPersonalizados; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CamposPersonalizadosRepository : RepositoryBase<CamposPersonalizados>
    {
        public CamposPersonalizadosRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
