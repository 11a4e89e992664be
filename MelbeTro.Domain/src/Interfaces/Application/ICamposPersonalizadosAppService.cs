/*
 * Saves custom fields in bulk and lists them paged, with page 1 and 10 rows per page by default;
 * entidade may be null.
 */
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using System.Collections.Generic;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICamposPersonalizadosAppService
    {
        List<DTO.API.CamposPersonalizados> Salvar(List<DTO.API.CamposPersonalizados> ListaCamposPersonalizados);
        RetornoHttp<Entities.CamposPersonalizados> ListarTodos(int empresaId, int? entidade, string filtro = null, int pagina = 1, int nroRegistros = 10, string ordem = null);

    }
}
