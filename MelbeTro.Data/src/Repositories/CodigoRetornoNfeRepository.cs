/*
 * Repository for CodigoRetornoNfe; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CodigoRetornoNfeRepository : RepositoryBase<CodigoRetornoNfe>
    {
        public CodigoRetornoNfeRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
