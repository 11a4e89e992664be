/*
 * Repository for NaturezaReceitaEfd entities, built on RepositoryBase with the injected
 * MelbeTroContext passed through.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NaturezaReceitaEfdRepository : RepositoryBase<NaturezaReceitaEfd>
    {
        public NaturezaReceitaEfdRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
