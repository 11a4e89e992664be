/*
 * Exposes RepositoryBase's lookups, queries and saves for Restaurante entities through
 * IRestauranteRepository, forwarding the context only.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class RestauranteRepository : RepositoryBase<Restaurante>, IRestauranteRepository
    {
        public RestauranteRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
