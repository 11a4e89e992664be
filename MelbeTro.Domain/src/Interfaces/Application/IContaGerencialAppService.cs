/*
 * Declares ContaGerencial operations per codigoEmpresa. Listings return IQueryable of the entity
 * or of category-structured DTOs, and two of them take an optional receitaDespesa int filter.
 * Incluir and Editar take a dynamic payload whose shape only the implementation checks.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IContaGerencialAppService
    {
        IQueryable<CategoriaContasGerenciaisDTO> ListarTodas(int codigoEmpresa, string filtro = null);
        IQueryable<ContaGerencial> ListarAtivos(int codigoEmpresa, int? receitaDespesa = null, string filtro = null);
        IQueryable<ContaGerencialEstruturadoCategoriaDTO> ListarAtivosEstruturadoPelaCategoria(int codigoEmpresa, int? receitaDespesa = null, string filtro = null);
        IQueryable<ContaGerencialEstruturadoCategoriaDTO> ListarAtivosEstruturado(int codigoEmpresa, string filtro = null);
        ContaGerencial Incluir(int codigoEmpresa, dynamic contagerencial);
        ContaGerencial Editar(int codigoEmpresa, dynamic contagerencial);
        /// <summary>
        /// Returns void, unlike InativarConta, which returns the changed entity.
        /// </summary>
        void Excluir(long codigoContaGerencial);
        IQueryable<ContaGerencial> BuscarContaGerencial(int codigoEmpresa, string descricaoContaGerencial);
        ContaGerencial Buscar(int codigoEmpresa, long codigoConta);
        /// <summary>
        /// Maps a long id to an int code.
        /// </summary>
        int BuscarContaCodigo(long idContaGerencial);
        ContaGerencial InativarConta(long idConta);
        IQueryable<CategoriaContasGerenciaisDTO> ListarCategoriaContaGerencial(int codigoEmpresa, string filtro = null);
        IQueryable<CategoriaContasGerenciaisDTO> ListarContaGerencial(int codigoEmpresa, long codigoContaCorrente);
    }
}
