/*
 * Repository for FornecedorCampoPersonalizado entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class FornecedorCampoPersonalizadoRepository : RepositoryBase<FornecedorCampoPersonalizado>
    {
        public FornecedorCampoPersonalizadoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
