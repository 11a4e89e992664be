/*
 * Declares Estado listing with an optional filter, listing per país code, and creation from
 * separate fields. Among the value-type fields, only relacaoIcmsEstado is nullable.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IEstadoAppService
    {
        IQueryable<Estado> ListarEstado(string filtro = null);
        Estado Incluir(int codigoPaisEstado, string descricaoEstado, string siglaEstado, bool statusEstado, string codigoCnoEstado, int? relacaoIcmsEstado, string siglaNfeExteriorEstado, string formatoTelefoneEstado);
        IQueryable<Estado> ListarEstadoPais(int codigoPais);
    }
}
