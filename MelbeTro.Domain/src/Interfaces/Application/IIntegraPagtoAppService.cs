/*
 * Holds IntegraPagto records: Incluir takes an IntegraPagtoDTO under IdLocal, Buscar fetches by
 * id, and Editar takes only the id.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
   public interface IIntegraPagtoAppService
    {
        IntegraPagto Incluir(long IdLocal, IntegraPagtoDTO dados);
        IntegraPagto Editar(long IdIntegracao);
        IntegraPagto EditarStatus(IntegraPagto dados);
        IntegraPagto Buscar(long id);
    }
}
