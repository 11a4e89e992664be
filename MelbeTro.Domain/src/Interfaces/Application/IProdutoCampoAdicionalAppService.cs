/*
 * Contract that lists a product's additional fields as an IQueryable, keyed by product code.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IProdutoCampoAdicionalAppService
    {
        IQueryable<ProdutoCampoAdicional> Listar(long codigoProduto);
    }
}
