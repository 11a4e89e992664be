/*
 * Declares paged listing, counting, creating, editing and deleting of Ncm records for a company.
 */
using System.Linq;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INcmAppService
    {
        IQueryable<NcmDTO> Listar(int codigoEmpresa, string filtro = null,
                                  string ordem = null, int? pagina = null,
                                  int? nroRegistros = null);
        Entities.Ncm Incluir(int codigoEmpresa, DTO.API.Ncm ncmObject);
        /// <summary>
        /// Editar and Excluir do not take the company code, unlike Incluir and the listings.
        /// </summary>
        Entities.Ncm Editar(DTO.API.Ncm ncmObject);
        bool Excluir(long codigoNcm);
        int TotalRegistros(int codigoEmpresa, string filtro = null);
    }
}
