/*
 * Fulfils ITipoEnderecoRepository with the inherited RepositoryBase lookups, queries and saves for
 * TipoEndereco.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TipoEnderecoRepository : RepositoryBase<TipoEndereco>, ITipoEnderecoRepository
    {
        public TipoEnderecoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
