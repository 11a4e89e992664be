/*
 * Repository for EnquadramentoIpi; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class EnquadramentoIpiRepository : RepositoryBase<EnquadramentoIpi>
    {
        public EnquadramentoIpiRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
