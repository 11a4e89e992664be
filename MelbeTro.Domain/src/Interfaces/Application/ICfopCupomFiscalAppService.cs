/*
 * Lists cupom fiscal CFOP entries for a given CST.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICfopCupomFiscalAppService
    {
        IQueryable<CfopCupomFiscal> Listar(string cst);
    }
}
