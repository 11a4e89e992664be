/*
 * Repository for BandeiraCartaoEmpresa; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class BandeiraCartaoEmpresaRepository : RepositoryBase<BandeiraCartaoEmpresa>
    {
        public BandeiraCartaoEmpresaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
