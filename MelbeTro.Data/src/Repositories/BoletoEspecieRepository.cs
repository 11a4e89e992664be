/*
 * Repository for BoletoEspecie; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class BoletoEspecieRepository : RepositoryBase<BoletoEspecie>
    {
        public BoletoEspecieRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
