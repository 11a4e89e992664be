/*
 * Repository for CstOrigemMercadoria; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CstOrigemMercadoriaRepository : RepositoryBase<CstOrigemMercadoria>
    {
        public CstOrigemMercadoriaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
