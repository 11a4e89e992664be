/*
 * Lists InstrucaoBoleto records as an IQueryable. codigoBanco and filtro are both optional.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IInstrucaoBoletoAppService
    {
        IQueryable<InstrucaoBoleto> Listar(string codigoBanco = null, string filtro = null);
    }
}
