/*
 * Declares ICMS tax-rule operations: listing per company, lookups by product, include, edit and
 * delete, and listing a product's rules between an origin and a destination state.
 */
using MelbeTro.Domain.DTO;
using api = MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITributacaoIcmsAppService
    {
        IQueryable<TributacaoIcms> Listar(int empresaCodigo, string filtro = null);
        IEnumerable<CalculoICMSDTO> BuscarTributacaoICMSProduto(long codigoProduto);
        TributacaoIcms BuscarTributacaoPorCodigoDoProduto(long codigoLocal, long codigoProduto);
        /// <summary>
        /// The api alias names the DTO.API input type, which is distinct from the entity
        /// TributacaoIcms that is returned.
        /// </summary>
        TributacaoIcms Incluir(int codigoEmpresa, api.TributacaoIcms tributacaoObject);
        TributacaoIcms Editar(api.TributacaoIcms tributacaoObject);
        bool Excluir(long codigoTributacao);
        IEnumerable<TributacaoIcmsDTO> ListarTributacaoIcmsOrigemDestinoProduto(long codigoProduto, string ufOrigem, string ufDestino);
    }
}
