/*
 * Advance payments for customers and suppliers, and gift vouchers: add, list, print receipts as
 * bytes, reverse by invoice, and settle or move balances against an invoice id.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IAntecipacaoClienteFornecedorAppService
    {
        #region Antecipações (Crédito Cliente + Vale Presente)

        Entities.AntecipacaoClienteFornecedor IncluirAntecipacao(int codigoEmpresa, DTO.API.AntecipacaoClienteFornecedor antecipacao);
        IQueryable<DTO.AntecipacaoClienteFornecedorDTO> ListarAntecipacao(int codigoEmpresa, long? codigoLocal, long codigoPessoa);
        byte[] GerarComprovanteAntecipacao(long idNotaFiscal);
        bool EstornaAntecipacaoClienteFornecedor(long idNotaFiscal);
        List<AntecipacaoMovimento> LiquidarAntecipacao(List<Antecipacoes> antecipacoes, long NotaFiscalId);
        #endregion

        #region Vale Presente
        /// <summary>
        /// Takes DTO.API.AntecipacaoClienteFornecedorDTO, a different type from the
        /// DTO.AntecipacaoClienteFornecedorDTO used by the listings and by
        /// IncluirAntecipacaoSemMovimentacao.
        /// </summary>
        Entities.AntecipacaoClienteFornecedor IncluirValePresente(int codigoEmpresa, long codigoLocal, DTO.API.AntecipacaoClienteFornecedorDTO dadosValePresente);
        /// <summary>
        /// Takes and returns the command object, unlike IncluirValePresente, which returns the
        /// entity.
        /// </summary>
        AntecipacaoClienteFornecedorCommand IncluirValePresenteNew(int codigoEmpresa, long codigoLocal, AntecipacaoClienteFornecedorCommand dadosValePresente);
        IQueryable<DTO.AntecipacaoClienteFornecedorDTO> ListarValePresente(int codigoEmpresa, long codigoLocal, bool mostrarValeQuitado, string filtro = null, DateTime? dataInicial = default(DateTime?), DateTime? dataFinal = default(DateTime?));
        bool ExcluirValePresente(long idVale);        
        byte[] GerarComprovante(long idValePresente);
        /// <summary>
        /// Vouchers are identified by a string here and in BuscarValePresente, but by a long in
        /// ExcluirValePresente and IncluirMovimentoSaidaVale.
        /// </summary>
        decimal BuscarSaldoValePresente(int codigoEmpresa, long codigoLocal, string valeId);
        Entities.AntecipacaoClienteFornecedor BuscarValePresente(long codigoLocal, string codigoValePresente);
        AntecipacaoMovimento IncluirMovimentoSaidaVale(long codNotaFiscal, long valeId, decimal valorVale, DateTime dataEmissaoNota);

        #endregion

        decimal IncluirMovimento(dynamic antecipacao, decimal valorTotalNota, long codNotaFiscal);

        /// <summary>
        /// A call like ListarAntecipacao(1, 2L, 3L) cannot bind here, because this overload's third
        /// parameter is a string, so the earlier overload binds; with only two arguments, only this
        /// one applies.
        /// </summary>
        IQueryable<DTO.AntecipacaoClienteFornecedorDTO> ListarAntecipacao(long codigoEmpresa, long codigoLocal, string filtro = null, string ordem = null, DateTime? dataInicial = null, DateTime? dataFinal = null, int? pagina = null, long? nroRegistros = null);
        /// <summary>
        /// ehValePresente is nullable and defaults to false, so a call that omits it still passes
        /// false.
        /// </summary>
        int TotalRegistros(long codigoEmpresa, long codigoLocal, string filtro = null, DateTime? dataInicial = null, DateTime? dataFinal = null, bool? ehValePresente = false);

        void IncluirAntecipacaoSemMovimentacao(int codigoEmpresa, long codigoLocal, DTO.AntecipacaoClienteFornecedorDTO antecipacao);
    }
}
