/*
 * Repository for CampoAdicionalFornecedor entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CampoAdicionalFornecedorRepository : RepositoryBase<CampoAdicionalFornecedor>
    {
        public CampoAdicionalFornecedorRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
