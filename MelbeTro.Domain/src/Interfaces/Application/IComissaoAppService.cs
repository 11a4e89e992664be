/*
 * Declares the contract for ComissaoDTO, ComissaoNotasDTO and ConsultaComissaoDTO data. The
 * listings return IQueryable, so filtering runs only when the caller enumerates. The bool methods
 * act on a nota fiscal id, or on a local and vendedor pair with optional dates.
 */
using System;
using System.Linq;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IComissaoAppService
    {
        IQueryable<ComissaoDTO> ListaComissao(int codigoEmpresa, long codigoLocal, string filtro = null);
        /// <summary>
        /// Takes a dynamic argument, so its member names are checked only at run time by the
        /// implementation.
        /// </summary>
        bool EditarComissao(dynamic comissao);
        bool gerarComissao(long notaFiscalId);
        bool cancelarComissao(long notaFiscalId);
        IQueryable<ComissaoNotasDTO> ListaComissaoAvista(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, long codigoVendedor);
        IQueryable<ComissaoNotasDTO> ListaComissaoAprazo(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, long codigoVendedor);
        IQueryable<ComissaoNotasDTO> ListaComissaoDevolucao(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, long codigoVendedor);
        bool recalcularComissao(long idLocal, long idVendedor, DateTime? dataInicial = null, DateTime? dataFinal = null);
        IQueryable<ConsultaComissaoDTO> ConsultarComissaoVendedor(int codigoEmpresa, long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, string vendedores = null);
    }
}
