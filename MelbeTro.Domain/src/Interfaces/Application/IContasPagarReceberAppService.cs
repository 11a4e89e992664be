/*
 * Declares the ContaPagarReceber contract. It covers creating accounts from a NotaFiscal with its
 * billing DTO, listing and settling parcelas, reversing settlements, and PDV receipts in cash or
 * by card. Many members take dynamic payloads, so field names are checked only at run time inside
 * the implementation. Pairs such as RecebimentoParcelasPDV and RecebimentoParcelasPDVNew both take
 * a local and a dynamic payload but return different types, so callers choose by the result they
 * need.
 */
using MelbeTro.Domain.DTO;
using API = MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IContasPagarReceberAppService
    {
        void PagamentoRecebimentoParcela(int codigoEmpresa, long codigoLocal, API.PagamentoRecebimentoParcela dadosPgtoRec);

        /// <summary>
        /// The two IncluirContaPagar overloads differ only in the billing DTO type: one comes from
        /// the entrada XML, the other is NotaFiscalFaturamento. contaGerencialId may be null in
        /// both.
        /// </summary>
        ContaPagarReceber IncluirContaPagar(NotaFiscal notaFiscal, API.NotaFiscalEntradaXML.FaturamentoNotaEntradaDTO dadosContaPagar, long notaFiscalFormaPagamentoId, long? contaGerencialId);
        ContaPagarReceber IncluirContaPagar(NotaFiscal notaFiscal, API.NotaFiscalFaturamento notaFiscalFaturamento, long NotaFiscalFormaPagamentoId, long? contaGerencialId);
        ContaPagarReceber IncluirContaReceber(NotaFiscal notaFiscal, API.NotaFiscalFaturamento notaFiscalFaturamento, long NotaFiscalFormaPagamentoId, long? contaGerencialId);

        /// <summary>
        /// idPdv and idNotaFiscal are optional and default to null, so callers may leave out either
        /// link.
        /// </summary>
        ContaPagarReceber IncluirParcelas(long codigoLocal, dynamic parcelas, long? idPdv = null, long? idNotaFiscal = null);
        IQueryable<ParcelaRecebidaDTO> ListarRecebidas(long codigoLocal, DateTime? dataPesquisa, int tipoConta, string filtro = null);

        IQueryable<ParcelaDTO> ListarPagamentoRecebimento(int codigoEmpresa, long codigoLocal, int tipoMovimentacao, DateTime? dataInicial, DateTime? dataFinal, string statusParcela, string filtro, string filtroSinal);

        bool EfetuarPagamentoRecebimento(long codigoLocal, dynamic parcelas);

        bool EstornarPagamentoRecebimento(long codigoPagamentoRecebimento);

        IQueryable<ParcelaDTO> ListarParcelas(long codigoConta);

        ContaPagarReceberDTO BuscaContaPagarReceber(long codigoContaPagarReceber);

        /// <summary>
        /// estornoDevolucao defaults to false when it is not passed.
        /// </summary>
        bool EstornarParcelaContaPagarReceber(long codigoContaPagarReceber, bool estornoDevolucao = false);

        decimal RetornaValorTotal(int codigoEmpresa, long codigoLocal, int tipoMovimentacao, string filtroSinal);

        bool CancelarContaPagarReceber(long idNotaFiscal);

        bool PagamentoRecebimentoParcelas(long codigoLocal, dynamic dadosParcelas);

        MovimentoContaCorrente RecebimentoParcelasPDV(long codigoLocal, dynamic parcela);
        RetornoRecebimentoParcelasCaixaDTO RecebimentoParcelasPDVNew(long codigoLocal, dynamic dadosRecebimento);

        DTO.ClienteCRM.CrediarioDTO CRMParcelasAReceber(long codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataInicial, DateTime? dataFinal);

        IQueryable<ContaPagarReceber> ListarContasReceberPessoa(long codigoPessoa);

        RecebimentoCartao GerarRecebimentoCartaoParcela(long codigoLocal, dynamic recebimentoCartaoParcelas);
        RetornoRecebimentoParcelasCartaoDTO GerarRecebimentoCartaoParcelaNew(long codigoLocal, dynamic recebimentoCartaoParcelas);

        bool EstornarParcelasPDV(long idNotaFiscal);

        /// <summary>
        /// Returns a non-generic IQueryable, so callers cannot see the element type at compile
        /// time. dataSincro is optional.
        /// </summary>
        IQueryable DownloadDados(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataSincro = null);
        bool EditarDataVencimentoParcelaPagar(long codigoLocal, dynamic dadosParcelas);
        Recibo BuscarReciboPorGuid(long codigoLocal, Guid guid);
    }
}
