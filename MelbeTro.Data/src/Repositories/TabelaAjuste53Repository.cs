/*
 * Gives TabelaAjuste53 entities from the SpedFiscal namespace RepositoryBase's generic access
 * through ITabelaAjuste53Repository.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TabelaAjuste53Repository : RepositoryBase<TabelaAjuste53>, ITabelaAjuste53Repository
    {
        public TabelaAjuste53Repository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
