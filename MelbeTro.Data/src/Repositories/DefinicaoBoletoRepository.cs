/*
 * Repository for DefinicaoBoleto; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class DefinicaoBoletoRepository : RepositoryBase<DefinicaoBoleto>
    {
        public DefinicaoBoletoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
