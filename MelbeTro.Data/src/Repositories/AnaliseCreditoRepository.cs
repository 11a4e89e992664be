/*
 * Repository for AnaliseCredito; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class AnaliseCreditoRepository : RepositoryBase<AnaliseCredito>
    {
        public AnaliseCreditoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
