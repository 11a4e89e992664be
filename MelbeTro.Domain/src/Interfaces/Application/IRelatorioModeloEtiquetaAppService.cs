/*
 * Contract for label templates identified by Guid: list the company's templates or the fixed ones,
 * fetch, add, edit and delete, and supply product data for labels.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IRelatorioModeloEtiquetaAppService
    {
        /// <summary>
        /// mostrarModelosEmpresaEFixo defaults to false. The filter, ordem, pagina and nroRegistros
        /// arguments are all optional.
        /// </summary>
        IQueryable<RelatorioModeloEtiqueta> Listar(int codigoEmpresa, long codigoLocal, bool mostrarModelosEmpresaEFixo = false, 
                                                    string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null);

        IQueryable<RelatorioModeloEtiqueta> ListarModeloFixo(string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null);

        /// <summary>
        /// Every argument after the company code is optional and defaults to null.
        /// </summary>
        IQueryable<DadosEtiquetaProdutoDTO> DadosEtiquetaProduto(long codigoEmpresa, long? listaPrecoId = null, 
                                                                 long? produtoId = null, long? marcaId = null, long? grupoId = null, long? subGrupoId = null, string filtroAdicional = null);

        RelatorioModeloEtiqueta BuscarPorId(Guid idModeloEtiqueta);

        RelatorioModeloEtiqueta Editar(dynamic dadosModeloEtiqueta);

        /// <summary>
        /// Only Incluir receives company and local explicitly. Editar and Excluir rely on the
        /// dynamic payload alone.
        /// </summary>
        RelatorioModeloEtiqueta Incluir(int codigoEmpresa, long codigoLocal, dynamic dadosModeloEtiqueta);

        RelatorioModeloEtiqueta Excluir(dynamic dadosModeloEtiqueta);
    }
}
