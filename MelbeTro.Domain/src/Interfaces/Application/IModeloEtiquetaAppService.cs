/*
 * Declares creating, editing, deleting, paged listing and fetching of ModeloEtiqueta records per
 * company.
 */
using MelbeTro.Domain.Entities;
using System.Linq;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IModeloEtiquetaAppService
    {
        ModeloEtiqueta Incluir(int codigoEmpresa, DTO.API.ModeloEtiqueta modeloEtiqueta);
        ModeloEtiqueta Editar(int codigoEmpresa, DTO.API.ModeloEtiqueta modeloEtiqueta);
        bool Excluir(int codigoEmpresa,long idModeloEtiqueta);
        IQueryable<ModeloEtiquetaDTO> Listar(int codigoEmpresa, string filtro = null,
                                             string ordem = null, int? pagina = null,
                                             int? nroRegistros = null);

        /// <summary>
        /// Counts with the same company and filtro as Listar, ignoring order and paging.
        /// </summary>
        int TotalRegistros(int codigoEmpresa, string filtro = null);
        ModeloEtiqueta Buscar(int codigoEmpresa, long idModeloEtiqueta);

        /// <summary>
        /// Unlike Buscar, takes only the model id, with no company code.
        /// </summary>
        ModeloEtiqueta VerModelo(long modeloEtiquetaId);
    }
}
