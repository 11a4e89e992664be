/*
 * Builds a condition string either from a raw filtros string or from one FiltrosAdicionais object.
 */
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IFuncoesFiltrosAdicionaisAppService
    {
        string MontarCondicaoFiltrosAdicionais(string filtros);
        string MontarCondicaoFiltro(FiltrosAdicionais filtro);

    }
}
