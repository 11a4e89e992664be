/*
 * Declares the price-list queries of the application layer, which ListaPrecoAppService implements.
 * Each takes a company code and, where needed, a location or product code.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
	public interface IListaPrecoAppService
	{
		IQueryable<ListaPrecoItemDTO> ListarTodasListaPreco(int codigoEmpresa, long codigoLocal);
		IQueryable<ListaPreco> ConsultarListaPadrao(int codigoEmpresa);
		IQueryable<ListaPrecoItemDTO> ConsultarListaPreco(int codigoEmpresa, long codigoLocal);
		IQueryable<ListaPrecoItemDTO> ListarListaPrecoProduto(int codigoEmpresa, long codigoProduto);
		/// <summary>
		/// The optional grade narrows the items. The optional fiscal operation can replace the sale
		/// price column with a computed cost.
		/// </summary>
		IQueryable<ListaPrecoItemDTO> ListarListaPrecoProdutoComGrade(int codigoEmpresa, long codigoLocal, long codigoProduto, long? codigoProdutoGrade = null, long? codigoOperacaoFiscal = null);
		IQueryable<ListaPrecoItemDTO> VerificarListaPadrao(int codigoEmpresa, long codigoLocal);
		IQueryable<ListaPrecoPadraoItemDTO> ListarPrecoPadraoProduto(int codigoEmpresa, long codigoProduto);
		IQueryable<ListaPrecoPadraoItemDTO> ListarPrecoPadraoProdutoComGrade(int codigoEmpresa, long codigoProduto, long? codigoProdutoGrade = null);
		IQueryable<ListaPreco> ListasPrecoProduto(int codigoEmpresa, long codigoProduto);
		IQueryable<ListaPreco> ConsultarListaEmpresa(int codigoEmpresa);
	}
}
