/*
 * Declares listing, counting, creating, editing, deleting and searching Marca entities for a
 * company.
 */
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IMarcaAppService
    {
         /// <summary>
         /// Returns a RetornoHttp wrapper instead of a query; pagina and nroRegistros default to 0
         /// and ordem to an empty string.
         /// </summary>
         RetornoHttp<Marca> ListarTodas(int codigoEmpresa, string filtro = null, int pagina = 0, int nroRegistros = 0, string ordem = "");

        IQueryable<Marca> ListarAtivos(int codigoEmpresa, string filtro = null,
                                       string ordem = null, int? pagina = null,
                                       int? nroRegistros = null);

        /// <summary>
        /// Takes the same company and filtro as the listings but no paging, so it can give the
        /// total behind a page.
        /// </summary>
        int TotalRegistros(int codigoEmpresa, string filtro = null);

        Marca Incluir(int codigoEmpresa, string nomeMarca, bool marcaAtiva);
        Marca Editar(long codigoMarca, int codigoEmpresa, string nomeMarca, bool marcaAtiva);
        bool Excluir(long codigoMarca);
        IEnumerable<Marca> BuscarMarca(string nomeMarca);
    }
}
