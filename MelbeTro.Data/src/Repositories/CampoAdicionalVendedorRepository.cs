/*
 * Repository for CampoAdicionalVendedor entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CampoAdicionalVendedorRepository : RepositoryBase<CampoAdicionalVendedor>
    {
        public CampoAdicionalVendedorRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
