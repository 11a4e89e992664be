/*
 * Repository for FornecedorCampoAdicional entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class FornecedorCampoAdicionalRepository : RepositoryBase<FornecedorCampoAdicional>
    {
        public FornecedorCampoAdicionalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
