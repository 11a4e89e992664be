/*
 * Repository for AntecipacaoClienteFornecedor entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class AntecipacaoClienteFornecedorRepository : RepositoryBase<AntecipacaoClienteFornecedor>
    {
        public AntecipacaoClienteFornecedorRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
