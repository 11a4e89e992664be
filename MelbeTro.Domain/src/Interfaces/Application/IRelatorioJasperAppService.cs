/*
 * Contract for Jasper report definitions: add and edit from an API DTO, delete by int id, list
 * paged with an optional group, list groups, and fetch one as a DTO.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IRelatorioJasperAppService
    {
        RelatorioJasper Incluir(DTO.API.RelatorioJasper dadosRelatorio);

        RelatorioJasper Editar(DTO.API.RelatorioJasper relJasp);

        RelatorioJasper Excluir(int relatorioId);

        /// <summary>
        /// Paged results arrive wrapped in RetornoHttp.
        /// </summary>
        RetornoHttp<RelatorioJasper> ListarTodos(long? codGrupoRelJasper, string filtro, int pagina, int nroRegistros, string ordem);

        IQueryable<GrupoRelatorioJasper> ListarGruposRelatorio();

        RelatorioJasperDTO BuscarRelatorio(int relatorioId);
    }
}
