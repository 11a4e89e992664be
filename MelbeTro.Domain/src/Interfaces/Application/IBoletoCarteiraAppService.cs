/*
 * Lists boleto wallets for a bank given as a string.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IBoletoCarteiraAppService
    {
        IQueryable<BoletoCarteira> ListaCarteiras(string banco);
    }
}
