/*
 * Returns the additional-field records of one product, filtered on pro_id, from a repository built
 * on a new context for each call.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System.Linq;

namespace MelbeTro.Application
{
    public class ProdutoCampoAdicionalAppService : IProdutoCampoAdicionalAppService
    {
        public IQueryable<ProdutoCampoAdicional> Listar(long codigoProduto)
        {
            var db = new ProdutoCampoAdicionalRepository(new MelbeTroContext());
            return db.Consultar(p => p.pro_id == codigoProduto);
        }
    }
}
