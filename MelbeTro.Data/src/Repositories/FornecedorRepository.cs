/*
 * Repository for Fornecedor; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class FornecedorRepository : RepositoryBase<Fornecedor>
    {
        public FornecedorRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
