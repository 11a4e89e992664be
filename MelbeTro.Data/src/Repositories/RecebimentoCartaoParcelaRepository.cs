/*
 * Repository for RecebimentoCartaoParcela entities; the constructor hands the MelbeTroContext to
 * RepositoryBase and no members are added.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class RecebimentoCartaoParcelaRepository : RepositoryBase<RecebimentoCartaoParcela>
    {
        public RecebimentoCartaoParcelaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
