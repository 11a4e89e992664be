/*
 * Repository for Cep; it only passes its MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CepRepository : RepositoryBase<Cep>
    {
        public CepRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
