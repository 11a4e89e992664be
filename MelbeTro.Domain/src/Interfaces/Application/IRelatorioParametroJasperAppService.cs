/*
 * Contract for Jasper report parameters: add or edit a ParametrosRelatorio under a report id, and
 * list them paged in a RetornoHttp, optionally narrowed to one report.
 */
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IRelatorioParametroJasperAppService
    {
        RelatorioParametroJasper Incluir(int relatorioId, ParametrosRelatorio relParametro);

        RelatorioParametroJasper Editar(int relatorioId, ParametrosRelatorio relParametro);

        RetornoHttp<RelatorioParametroJasper> ListarTodos(long? codigoRelatorio, string filtro, int pagina, int nroRegistros, string ordem);
    }
}
