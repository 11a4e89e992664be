/*
 * Repository for VigenciaFiscal entities; the constructor just hands the MelbeTroContext to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class VigenciaFiscalRepository : RepositoryBase<VigenciaFiscal>
    {
        public VigenciaFiscalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
