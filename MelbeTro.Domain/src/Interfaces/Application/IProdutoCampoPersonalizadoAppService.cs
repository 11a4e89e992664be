/*
 * Contract that lists a product's custom fields as an IQueryable, keyed by product code.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IProdutoCampoPersonalizadoAppService
    {
        IQueryable<ProdutoCampoPersonalizado> Listar(long codigoProduto);
    }
}
