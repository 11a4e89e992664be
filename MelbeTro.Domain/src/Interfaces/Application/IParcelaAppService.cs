/*
 * Declares installment queries and actions: listings per person, period, bank, barcode or overdue
 * status, reversal of paid installments, overdue totals, a sync download, and printouts returned
 * as byte arrays.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.ClienteCRM;
using MelbeTro.Domain.Entities;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IParcelaAppService
    {
        /// <summary>
        /// buscarIndependenteStatus defaults to false when the caller omits it.
        /// </summary>
        IQueryable<ParcelasPessoaDTO> ListarParcelasPessoa(long pessoaId, int contaPagarReceber, bool buscarIndependenteStatus = false);
        IQueryable<ParcelasPessoaDTO> ListarParcelasPeriodo(int codigoEmpresa, string filtro, DateTime dataInicial, DateTime dataFinal, int cpr_pagarreceber);
        IQueryable<ParcelasPessoaDTO> ListarParcelasPessoaEmAtrazo(long pessoaId);
        /// <summary>
        /// ListarParcelas is overloaded. This one takes the bank code and emission date as strings.
        /// The next one takes a company code and a filter and returns PDV DTOs.
        /// </summary>
        IQueryable<ParcelaDTO> ListarParcelas(string codigoBanco, string dataEmissao, string filtro = null);
        IQueryable<ParcelaPdvDTO> ListarParcelas(int codigoEmpresa, string filtro, bool pesquisaAvancada = false);
        IQueryable<ParcelasPessoaDTO> BuscarParcelaPorCodigoBarras(int codigoEmpresa, int contaPagarReceber, string codigoBarras);
        /// <summary>
        /// This method is keyed by mcc_id and returns a bool, whereas EstornaParcela takes prc_id
        /// and returns the Parcela entity.
        /// </summary>
        bool EstornarParcelaQuitada(long mcc_id);
        IQueryable<TotalParcelasEmAtrasoDTO> TotalParcelasEmAtraso(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataVencimento = null);
        /// <summary>
        /// The dates here arrive as strings, unlike ListarParcelasPeriodo, which takes DateTime
        /// values.
        /// </summary>
        IQueryable<ParcelaQuitadaDTO> ListarParcelasQuitadas(long pessoaId, long codigoLocal, string dataInicial, string dataFinal);

        /// <summary>
        /// Returns the non-generic IQueryable, so callers get no compile-time element type.
        /// dataSincro defaults to null.
        /// </summary>
        IQueryable DownloadDados(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataSincro = null);

        byte[] Imprimir(string hash);
        byte[] ImprimirCarnePagamento(long idNota);
        byte[] PrintCarnePagamento(long idNota);

        Parcela EstornaParcela(long prc_id);
    }
}
