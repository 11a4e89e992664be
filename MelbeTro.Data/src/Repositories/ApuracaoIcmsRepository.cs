/*
 * Repository for the SPED ApuracaoIcms entity; it only passes its MelbeTroContext to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities.SPED.SpedFiscal;

namespace MelbeTro.Data.Repositories
{
    public class ApuracaoIcmsRepository : RepositoryBase<ApuracaoIcms>
    {
        public ApuracaoIcmsRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
