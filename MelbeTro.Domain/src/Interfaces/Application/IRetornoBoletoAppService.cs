/*
 * Contract that reads a boleto return from a dynamic payload into queryable DTOs.
 */
using MelbeTro.Domain.DTO;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IRetornoBoletoAppService
    {
        IQueryable<RetornoBoletoDTO> LerRetorno(dynamic dadosBoleto);
    }
}
