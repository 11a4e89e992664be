/*
 * Repository for FormaPagamento; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class FormaPagamentoRepository : RepositoryBase<FormaPagamento>
    {
        public FormaPagamentoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
