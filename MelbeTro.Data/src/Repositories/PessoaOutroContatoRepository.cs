/*
 * Inherits the generic RepositoryBase operations for PessoaOutroContato to fulfil
 * IPessoaOutroContatoRepository, adding no members of its own.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class PessoaOutroContatoRepository : RepositoryBase<PessoaOutroContato>, IPessoaOutroContatoRepository
    {
        public PessoaOutroContatoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
