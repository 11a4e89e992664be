/*
 * Queries lot balances per company and local. The IdProduto and comSaldo arguments default to
 * null.
 */
using MelbeTro.Domain.DTO;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IProdutoLoteAppService
    {
        IQueryable<ProdutoLoteDTO> ConsultarSaldoLotes(int codigoEmpresa, long CodigoLocal, long? IdProduto = null, bool? comSaldo = null);
    }
}
