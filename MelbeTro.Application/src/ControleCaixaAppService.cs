/*
 * Opens and closes cash-register sessions of a point-of-sale terminal and renders a session's
 * closing report as a PDF. Opening inserts a session with its opening time and value. Closing
 * finds that session on the same terminal and stamps the closing time, the counted value, a note
 * and the rounded difference. Two list methods return the open session or the newest closed ones.
 * Imprimir loads a session with its terminal, operator, location and company, and calls the
 * private Retorna* helpers. These query sales, payment forms, installment receipts, transfers and
 * manual entries between the session's opening and closing times. A session with no closing time
 * is measured up to the current moment. The results are laid out in one narrow column of nested
 * iTextSharp tables on an A4 page.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using MelbeTro.Agents;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelbeTro.Application
{
    /// <summary>
    /// Holds one shared context for reads and report building, plus the font settings and document
    /// used by Imprimir. Opening and closing run in their own UnitOfWork.
    /// </summary>
    public class ControleCaixaAppService : IControleCaixaAppService
    {
        /// <summary>
        /// Used by the list of closed sessions, the report helpers and Imprimir. Opening and
        /// closing use their UnitOfWork's context instead, and ListaControleCaixaAberto builds
        /// fresh contexts.
        /// </summary>
        private MelbeTroContext _contexto;
        /// <summary>
        /// Font style codes passed to every Font in the report: TextoRegular 0 is iTextSharp's
        /// normal style and TextoNegrito 1 its bold style.
        /// </summary>
        private int TextoRegular = 0;
        /// <summary>
        /// Assigned a new A4 document on each Imprimir call. Because it is held as a field, it is
        /// shared by all calls on the same instance.
        /// </summary>
        private iTextSharp.text.Document DocumentoPdf = null;
        /// <summary>
        /// Only its BaseFont is used; each paragraph builds its own Font from it with a size of 6,
        /// 7 or 8 points.
        /// </summary>
        iTextSharp.text.Font arial = FontFactory.GetFont("Arial");
        private int TextoNegrito = 1;
        /// <summary>
        /// Used only to fetch the logo shown at the top of the report.
        /// </summary>
        EmpresaAppService empresaAppService = new EmpresaAppService(null);

        /// <summary>
        /// Without a context argument, the instance creates and keeps its own context.
        /// </summary>
        public ControleCaixaAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto ?? new MelbeTroContext();
        }

        /// <summary>
        /// Checks that the terminal belongs to codigoLocal, then inserts a new session holding the
        /// terminal, user, opening time and opening value. ToLocalTime converts a UTC opening time
        /// to server time, treats a time of unspecified kind as UTC, and leaves a local time
        /// unchanged. For example, 13:00 UTC on a server at UTC−3 is stored as 10:00.
        /// </summary>
        public ControleCaixa RealizarAbertura(long codigoLocal, ControleCaixaDTO controleCaixa)
        {

            using (UnitOfWork uow = new UnitOfWork())
            {
                try
                {


                    // Built with null rather than with uow.contexto, so this lookup is not made
                    // through the unit of work. A null result means the terminal does not exist or
                    // belongs to another location.
                    PdvAppService pdvAppService = new PdvAppService(null);
                    var pdv = pdvAppService.Buscar(codigoLocal, controleCaixa.pdv_id);
                    if (pdv == null) throw new Exception("O PDV informado não foi localizado ou não pertence a sua empresa/filial.");

                    ControleCaixaRepository ControleCaixaRepository = new ControleCaixaRepository(uow.contexto);
                    var resultado = new ControleCaixa(controleCaixa.pdv_id, controleCaixa.usu_id, controleCaixa.ctx_datahoraabertura.ToLocalTime(), controleCaixa.ctx_valorabertura, null, null, null, null);
                    ControleCaixaRepository.Inserir(resultado);
                    ControleCaixaRepository.Salvar();


                    uow.Commit();
                    return resultado;
                }
                catch (Exception ex)
                {
                    // Any failure, including the terminal check, ends in Rollback and reaches the
                    // caller.
                    uow.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Looks the session up by ctx_id and terminal together, so a session id from another
        /// terminal is reported as not found. It then stamps the closing time, counted value, note
        /// and difference, and saves them in one unit of work.
        /// </summary>
        public ControleCaixa RealizarFechamento(long codigoLocal, ControleCaixaDTO controleCaixa)
        {
            using (UnitOfWork uow = new UnitOfWork())
            {
                try
                {
                    // Without a closing time in the request, the server clock is used.
                    // DateTime.Now is already local, so the later ToLocalTime leaves it unchanged,
                    // while a UTC request time is shifted to server time.
                    DateTime DataHoraFechamento = controleCaixa.ctx_datahorafechamento != null ? (DateTime)controleCaixa.ctx_datahorafechamento : DateTime.Now;
                    PdvAppService pdvAppService = new PdvAppService(null);
                    var pdv = pdvAppService.Buscar(codigoLocal, controleCaixa.pdv_id);
                    if (pdv == null) throw new Exception("O PDV informado não foi localizado ou não pertence a sua empresa/filial.");
                    ControleCaixaRepository controleCaixaRepository = new ControleCaixaRepository(uow.contexto);
                    ControleCaixa controleCaixaBanco = controleCaixaRepository.Buscar(c => c.ctx_id == controleCaixa.ctx_id && c.pdv_id == pdv.pdv_id);
                    if (controleCaixaBanco == null) throw new Exception("O Registro de abertura de caixa não foi encontrado");
                    controleCaixaBanco.SetCtx_DataHoraFechamento(DataHoraFechamento.ToLocalTime());
                    controleCaixaBanco.SetCtx_ValorFechamento(controleCaixa.ctx_valorfechamento);
                    controleCaixaBanco.SetCtx_Observacao(controleCaixa.ctx_observacao);
                    // The difference is stored rounded to two decimals by ValorHelper.Arredondar.
                    // The report shows the difference block only when this stored value is not
                    // zero.
                    controleCaixaBanco.SetCtx_QuebraCaixa(ValorHelper.Arredondar(controleCaixa.ctx_quebracaixa, 2));
                    controleCaixaRepository.Editar(controleCaixaBanco);
                    controleCaixaRepository.Salvar();
                    uow.Commit();
                    return controleCaixaBanco;
                }
                catch (Exception ex)
                {
                    uow.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns the terminal's session whose closing time is still null. Returns null when the
        /// terminal id is unknown or no session is open. Both repositories get a new context of
        /// their own rather than _contexto.
        /// </summary>
        public ControleCaixa ListaControleCaixaAberto(long codigoLocal, long idPdv)
        {
            PdvRepository pdvRepository = new PdvRepository(new MelbeTroContext());
            Pdv pdv = pdvRepository.BuscarPorId(idPdv);
            ControleCaixaRepository ControleCaixaRepository = new ControleCaixaRepository(new MelbeTroContext());
            if (pdv != null)
            {
                // Open means ctx_datahorafechamento is still null; RealizarFechamento is what
                // fills it.
                ControleCaixa controleCaixa = ControleCaixaRepository.Buscar(cc => cc.pdv_id == pdv.pdv_id && cc.ctx_datahorafechamento == null);
                if (controleCaixa == null)
                {
                    return null;
                }
                return controleCaixa;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Returns up to 30 closed sessions of the terminal, or null when the terminal id is
        /// unknown. A terminal with no closed sessions gives an empty list.
        /// </summary>
        public List<ControleCaixa> ListaControleCaixa(long codigoLocal, long idPdv)
        {
            PdvRepository pdvRepository = new PdvRepository(_contexto);
            Pdv pdv = pdvRepository.BuscarPorId(idPdv);
            ControleCaixaRepository ControleCaixaRepository = new ControleCaixaRepository(_contexto);
            if (pdv != null)
            {
                // Only closed sessions qualify. Ordering by ctx_id descending before Take keeps
                // the 30 newest.
                List<ControleCaixa> controleCaixa = ControleCaixaRepository.Consultar(cc => cc.pdv_id == pdv.pdv_id && cc.ctx_datahorafechamento != null).OrderByDescending(cc => cc.ctx_id).Take(30).ToList();
                if (controleCaixa == null)
                {
                    return null;
                }
                return controleCaixa;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Totals installment receipts per payment form within the session window. The first half
        /// sums mcc_valor plus interest minus discount over the account's non-reversed movements
        /// that are tied to an installment. The second half sums card installment value plus
        /// interest and fine minus discount over card receipts the location launched in the window;
        /// it has no account filter. A null session gives an empty list.
        /// </summary>
        List<FormaPagamentoMovimentoCaixaDTO> RetornaFormasPagamentoRecebimentoParcelas(ControleCaixa controleCaixa, long ContaCorrenteId, long codigoLocal)
        {
            List<object> paramSql = new List<object>();
            ControleCaixaRepository ControleCaixaRepository = new ControleCaixaRepository(_contexto);
            RepositoryBase<FormaPagamentoMovimentoCaixaDTO> repositoryBaseT = new RepositoryBase<FormaPagamentoMovimentoCaixaDTO>(_contexto);
            List<FormaPagamentoMovimentoCaixaDTO> resultado = new List<FormaPagamentoMovimentoCaixaDTO>();

            if (controleCaixa != null)
            {
                // Added in placeholder order: {0} account, {1} opening time, {2} closing time, {3}
                // location.
                paramSql.Add(ContaCorrenteId);
                // A session with no closing time is measured up to the current moment; every
                // helper below uses the same rule.
                DateTime fechamentoCaixa = controleCaixa.ctx_datahorafechamento != null ? (DateTime)controleCaixa.ctx_datahorafechamento : DateTime.Now.ToLocalTime();
                paramSql.Add(controleCaixa.ctx_datahoraabertura);
                paramSql.Add(fechamentoCaixa);
                paramSql.Add(codigoLocal);
                string sql = @" select FormaPagamento.fpg_id, FormaPagamento.fpg_descricao, 
                                coalesce(sum(movimentocontacorrente.mcc_valor + coalesce(movimentocontacorrente.mcc_valorjuros ,0)  - coalesce(movimentocontacorrente.mcc_valordesconto ,0)),0) as valorMovimento, FormaPagamento.fpg_tipopagamento
	                                from movimentocontacorrente 
    	                                inner join FormaPagamento on (movimentocontacorrente.fpg_id = FormaPagamento.fpg_id)
    		                                where movimentocontacorrente.loc_id ={3} and movimentocontacorrente.ctc_id = {0} and movimentocontacorrente.mcc_datahora between  {1} and {2}
                                            and movimentocontacorrente.prc_id is not null and movimentocontacorrente.mcc_estornado = false  
			                                group by FormaPagamento.fpg_id, FormaPagamento.fpg_descricao, FormaPagamento.fpg_tipopagamento                          
			                                union
                                select FormaPagamento.fpg_id, FormaPagamento.fpg_descricao, 
                                coalesce(sum(RecebimentoCartaoParcela.rcp_valor + coalesce(RecebimentoCartaoParcela.rcp_valorjuros,0) +coalesce(RecebimentoCartaoParcela.rcp_valormulta,0) - coalesce(RecebimentoCartaoParcela.rcp_valordesconto,0)),0) as valorMovimento,FormaPagamento.fpg_tipopagamento 
	                                from RecebimentoCartao
	                                inner join RecebimentoCartaoParcela on(RecebimentoCartaoParcela.rcc_id = RecebimentoCartao.rcc_id)
	                                inner join FormaPagamento on (RecebimentoCartao.fpg_id = FormaPagamento.fpg_id)
		                                where recebimentocartao.loc_id ={3} and RecebimentoCartao.rcc_datalancamento between  {1} and {2}
                                             group by FormaPagamento.fpg_id ";

                // valorMovimento in the select is the name Imprimir reads from each row to print
                // and sum.
                resultado = repositoryBaseT.ComandoSql(sql, paramSql).ToList();
            }
            return resultado;
        }

        /// <summary>
        /// Totals, per payment form, the payment amounts of notes with ntf_status 1 that the
        /// location emitted in the session window, ordered by form description. For example, two
        /// notes paid 30.00 and 20.00 in the same form give one row of 50.00. The account argument
        /// is not placed among the parameters.
        /// </summary>
        List<NotaFiscalFormaPagamentoDTO> RetornaFormasPagamentoFechamentoCaixa(ControleCaixa controleCaixa, long ContaCorrenteId, long codigoLocal)
        {
            List<object> paramSql = new List<object>();
            ControleCaixaRepository ControleCaixaRepository = new ControleCaixaRepository(_contexto);
            RepositoryBase<NotaFiscalFormaPagamentoDTO> repositoryBaseT = new RepositoryBase<NotaFiscalFormaPagamentoDTO>(_contexto);
            List<NotaFiscalFormaPagamentoDTO> resultado = new List<NotaFiscalFormaPagamentoDTO>();

            if (controleCaixa != null)
            {
                // Parameters go in as opening time, closing time and location, matching {0}, {1}
                // and {2}.
                DateTime fechamentoCaixa = controleCaixa.ctx_datahorafechamento != null ? (DateTime)controleCaixa.ctx_datahorafechamento : DateTime.Now.ToLocalTime();
                paramSql.Add(controleCaixa.ctx_datahoraabertura);
                paramSql.Add(fechamentoCaixa);
                paramSql.Add(codigoLocal);
                string sql = @" select NotaFiscalFormaPgto.fpg_id, FormaPagamento.fpg_descricao, coalesce(sum(NotaFiscalFormaPgto.nfp_valor),0) as nfp_valor,FormaPagamento.fpg_tipopagamento
		                        from NotaFiscal
		                        inner join NotaFiscalFormaPgto on (NotaFiscal.ntf_id = NotaFiscalFormaPgto.ntf_id)
                                inner join FormaPagamento on (NotaFiscalFormaPgto.fpg_id = FormaPagamento.fpg_id)
                                     where NotaFiscal.loc_id = {2} and NotaFiscal.ntf_status = 1 and NotaFiscal.ntf_dataemissao between  {0} and {1}
                                     group by NotaFiscalFormaPgto.fpg_id, FormaPagamento.fpg_descricao, FormaPagamento.fpg_tipopagamento order by FormaPagamento.fpg_descricao Asc ";

                resultado = repositoryBaseT.ComandoSql(sql, paramSql).ToList();
            }
            return resultado;
        }

        /// <summary>
        /// For every movement of the account in the window that points to another movement through
        /// mcc_transferencia, reports the other movement's account and value. For example, a
        /// movement linked to movement 77, which sits on account 5 with 200.00, yields a row with
        /// ctc_id 5, that account's description and 200.00.
        /// </summary>
        List<MovimentoCaixaTransferenciaDTO> RetornaTransferenciasMovimentoCaixa(ControleCaixa controleCaixa, long ContaCorrenteId)
        {
            RepositoryBase<MovimentoCaixaTransferenciaDTO> repositoryBaseT = new RepositoryBase<MovimentoCaixaTransferenciaDTO>(_contexto);

            List<MovimentoCaixaTransferenciaDTO> resultado = new List<MovimentoCaixaTransferenciaDTO>();

            if (controleCaixa != null)
            {
                DateTime _dataFechamentoCaixa = controleCaixa.ctx_datahorafechamento != null ? (DateTime)controleCaixa.ctx_datahorafechamento : DateTime.Now.ToLocalTime();
                MovimentoContaCorrenteRepository movimentoRepository = new MovimentoContaCorrenteRepository(_contexto);
                MovimentoContaCorrenteRepository movimentoTransfRepository = new MovimentoContaCorrenteRepository(_contexto);
                ContaCorrenteRepository contaCorrenteRepository = new ContaCorrenteRepository(_contexto);

                // Both window bounds are inclusive, matching the BETWEEN used by the SQL helpers.
                List<MovimentoContaCorrente> movimentos = movimentoRepository.Consultar(m => m.ctc_id == ContaCorrenteId && m.mcc_transferencia != null && m.mcc_datahora >= controleCaixa.ctx_datahoraabertura && m.mcc_datahora <= _dataFechamentoCaixa).ToList();

                foreach (MovimentoContaCorrente item in movimentos)
                {
                    MovimentoCaixaTransferenciaDTO transferenciasDTO = new MovimentoCaixaTransferenciaDTO();

                    // Each transfer costs two more lookups. A linked movement without ctc_id makes
                    // the cast throw, which aborts Imprimir.
                    var transferencia = movimentoTransfRepository.BuscarPorId((long)item.mcc_transferencia);
                    var conta = contaCorrenteRepository.BuscarPorId((long)transferencia.ctc_id);

                    transferenciasDTO.ctc_id = (long)transferencia.ctc_id;
                    transferenciasDTO.ctc_descricao = conta.ctc_descricao;
                    transferenciasDTO.mcc_valor = transferencia.mcc_valor;

                    resultado.Add(transferenciasDTO);


                }

            }
            return resultado;
        }

        /// <summary>
        /// Builds the session's sales totals in a single-row query. It returns the note count, the
        /// first and last note numbers by emission time, and the returned, cancelled and net sale
        /// values computed through f_valortotalnota. It also sums item discounts and surcharges
        /// (freight plus other plus insurance) across all the location's notes in the window.
        /// </summary>
        TotalizadoresFechamentoCaixaDTO RetornaTotalizadoresFechamentoCaixa(ControleCaixa controleCaixa, long ContaCorrenteId, long codigoLocal)
        {
            List<object> paramSql = new List<object>();
            ControleCaixaRepository ControleCaixaRepository = new ControleCaixaRepository(_contexto);
            RepositoryBase<TotalizadoresFechamentoCaixaDTO> repositoryBaseT = new RepositoryBase<TotalizadoresFechamentoCaixaDTO>(_contexto);
            TotalizadoresFechamentoCaixaDTO resultado = new TotalizadoresFechamentoCaixaDTO();

            if (controleCaixa != null)
            {
                // The account sits at position 0, so the SQL uses only {1} opening time, {2}
                // closing time and {3} location.
                paramSql.Add(ContaCorrenteId);
                DateTime fechamentoCaixa = controleCaixa.ctx_datahorafechamento != null ? (DateTime)controleCaixa.ctx_datahorafechamento : DateTime.Now.ToLocalTime();
                paramSql.Add(controleCaixa.ctx_datahoraabertura);
                paramSql.Add(fechamentoCaixa);
                paramSql.Add(codigoLocal);
                string sql = @"select (select count(NotaFiscal.ntf_numero)
                                    from NotaFiscal 
                                    where NotaFiscal.loc_id = {3} and NotaFiscal.ntf_dataemissao between {1} and {2}) as qtdeVendas,
	                                    (select NotaFiscal.ntf_numero 
		                                    from NotaFiscal
	                                        where NotaFiscal.loc_id = {3} and NotaFiscal.ntf_dataemissao between {1} and {2}
	                                        order by NotaFiscal.ntf_dataemissao limit 1) as numeroPrimeiraNfce,
                                        (select NotaFiscal.ntf_numero 
	                                        from NotaFiscal
	                                        where NotaFiscal.loc_id = {3} and NotaFiscal.ntf_dataemissao between {1} and {2}
                                            order by NotaFiscal.ntf_dataemissao desc limit 1) as numeroUltimaNfce,
                                        (select coalesce(sum(f_valortotalnota(NotaFiscal.ntf_id)),0)
	                                        from NotaFiscal
                                            where NotaFiscal.loc_id = {3} and NotaFiscal.ntf_status = 1 and NotaFiscal.ntf_tipooperacao = 0 and NotaFiscal.ntf_finalidade = 4 and NotaFiscal.ntf_dataemissao between {1} and {2}) as valorVendaDevolvida,
                                        (select coalesce(sum(f_valortotalnota(NotaFiscal.ntf_id)),0)
                                            from NotaFiscal
                                            where NotaFiscal.loc_id = {3} and NotaFiscal.ntf_status = 2 and NotaFiscal.ntf_dataemissao between {1} and {2}) as valorCancelamentos,
                                        (select coalesce(sum(f_valortotalnota(NotaFiscal.ntf_id)),0)
	                                        from NotaFiscal
                                            where NotaFiscal.loc_id = {3} and NotaFiscal.ntf_status = 1 and NotaFiscal.ntf_tipooperacao = 1 and NotaFiscal.ntf_dataemissao between {1} and {2}) as valorVendaLiquida,                            
                                            coalesce(sum(NotaFiscalItem.nfi_valordesconto),0) as valorDescontos,
                                            coalesce(sum((NotaFiscalItem.nfi_valorfrete+ NotaFiscalItem.nfi_valoroutros + NotaFiscalItem.nfi_valorseguro)),0) as valorAcrescimos
	                                              from NotaFiscalItem
	                                              inner join NotaFiscal on (NotaFiscalItem.ntf_id = NotaFiscal.ntf_id)
                                                  where  NotaFiscal.loc_id = {3} and NotaFiscal.ntf_dataemissao between {1} and {2}";

                // The outer query aggregates without grouping, so it yields one row even when
                // there are no notes. The coalesce calls turn the sums into 0 in that case, while
                // the first and last note numbers come back empty.
                resultado = repositoryBaseT.ComandoSql(sql, paramSql).First();
                // Gross sale is rebuilt from the net value: net 1000.00 with discounts of 50.00
                // and cancellations of 200.00 gives 1250.00.
                resultado.valorVendaBruta = resultado.valorVendaLiquida + resultado.valorDescontos + resultado.valorCancelamentos;

            }
            return resultado;
        }

        /// <summary>
        /// Collects the account's manual entries in the window: movements with no transfer link, no
        /// note and no installment. Each keeps its direction code, value and complement.
        /// </summary>
        List<MovimentoCaixaDTO> RetornaLancamentosEntradaSaidaCaixa(ControleCaixa controleCaixa, long ContaCorrenteId)
        {

            RepositoryBase<MovimentoContaCorrente> repositoryBase = new RepositoryBase<MovimentoContaCorrente>(_contexto);
            RepositoryBase<ContaGerencial> contaGerencialRepositoryBase = new RepositoryBase<ContaGerencial>(_contexto);

            List<MovimentoCaixaDTO> resultado = new List<MovimentoCaixaDTO>();

            if (controleCaixa != null)
            {
                DateTime _dataFechamentoCaixa = controleCaixa.ctx_datahorafechamento != null ? (DateTime)controleCaixa.ctx_datahorafechamento : DateTime.Now.ToLocalTime();


                // Equals(null) on each link column selects the movements where that column is
                // null.
                var lancamentosManuais = repositoryBase.Consultar(m => m.ctc_id == ContaCorrenteId &&
                                                                  m.mcc_transferencia.Equals(null)
                                                               && m.ntf_id.Equals(null)
                                                               && m.prc_id.Equals(null)
                                                               && m.mcc_datahora >= controleCaixa.ctx_datahoraabertura
                                                               && m.mcc_datahora <= _dataFechamentoCaixa).ToList();
                foreach (var item in lancamentosManuais)
                {
                    var movimento = new MovimentoCaixaDTO();
                    movimento.mcc_entradasaida = item.mcc_entradasaida;
                    movimento.mcc_valor = item.mcc_valor;
                    movimento.mcc_complemento = item.mcc_complemento;

                    // An empty complement is replaced by the short description of the entry's
                    // management account when it has one, and stays empty otherwise.
                    if (string.IsNullOrEmpty(item.mcc_complemento))
                    {
                        if (item.ctg_id != null)
                        {
                            var contaGerencial = contaGerencialRepositoryBase.BuscarPorId((long)item.ctg_id);
                            movimento.mcc_complemento = contaGerencial.ctg_descricaoResumida;
                        }
                    }
                    resultado.Add(movimento);

                }
            }
            return resultado;
        }

        /// <summary>
        /// Produces the closing report of one session as PDF bytes. All data is gathered first:
        /// session, terminal, operator, location, address, company, the Retorna* results and the
        /// account balance. Every block is then appended in print order to celulaMestre: header,
        /// operator and opening value, totals, sales payment forms, manual entries, installment
        /// receipts, transfers, difference and final balance, and note. The document itself is
        /// written only at the end, into _ms, whose bytes are returned.
        /// </summary>
        public byte[] Imprimir(long controleCaixaId)
        {
            try
            {
                ControleCaixaRepository ControleCaixaRepository = new ControleCaixaRepository(_contexto);
                LocalRepository localRepository = new LocalRepository(_contexto);
                EmpresaRepository empresaRepository = new EmpresaRepository(_contexto);
                PdvRepository pdvRepository = new PdvRepository(_contexto);
                UsuarioRepository usuarioRepository = new UsuarioRepository(_contexto);

                // The session and its terminal, operator and location are loaded by id from
                // _contexto.
                ControleCaixa controleCaixa = ControleCaixaRepository.BuscarPorId(controleCaixaId);
                Pdv pdv = pdvRepository.BuscarPorId(controleCaixa.pdv_id);
                Usuario usuario = usuarioRepository.BuscarPorId(controleCaixa.usu_id);
                // Receives the PDF that PdfWriter writes at the end.
                MemoryStream _ms = new MemoryStream();
                // The location comes from the terminal, and its loc_id and emp_id drive every
                // query and the header below.
                Local local = localRepository.BuscarPorId(pdv.loc_id);
                var localAppService = new LocalAppService(_contexto);
                var contaCorrenteAppService = new ContaCorrenteAppService(_contexto);
                // The address supplies street, neighbourhood, city and state for the header; the
                // establishment number comes from the location itself.
                LogradouroCidadeDTO endereco = localAppService.RetornaEndereco(local.loc_id);

                // The company supplies only the name printed at the top.
                Empresa empresa = empresaRepository.BuscarPorId(local.emp_id);



                // Every helper reads the terminal's account pdv.ctc_id; the cast throws when the
                // terminal has no account, aborting the report.
                TotalizadoresFechamentoCaixaDTO totalizadores = RetornaTotalizadoresFechamentoCaixa(controleCaixa,(long)pdv.ctc_id,local.loc_id);
                List<NotaFiscalFormaPagamentoDTO> FormasPagamento = RetornaFormasPagamentoFechamentoCaixa(controleCaixa, (long)pdv.ctc_id, local.loc_id);
               
                // Each section below is printed only when its list is non-empty, so these lists
                // decide which blocks appear.
                List<FormaPagamentoMovimentoCaixaDTO> FormasPagamentoRecebimentoParcelas = RetornaFormasPagamentoRecebimentoParcelas(controleCaixa, (long)pdv.ctc_id, local.loc_id);
                List<MovimentoCaixaTransferenciaDTO> movimentoTransferencia = RetornaTransferenciasMovimentoCaixa(controleCaixa, (long)pdv.ctc_id);

                List<MovimentoCaixaDTO> movimentosEntradasSaidas = RetornaLancamentosEntradaSaidaCaixa(controleCaixa,(long)pdv.ctc_id);
                
                // The balance call takes no session times, so it depends only on company, location
                // and account. First throws when the call returns no rows.
                var saldoPdv = contaCorrenteAppService.RetornaSaldoPdv(local.emp_id, local.loc_id, (long)pdv.ctc_id).First();
                if (controleCaixa != null)
                {

                    // A one-column outer table at 35% of the page width, aligned left, gives the
                    // report its narrow column. Its two rows are the logo table and celulaMestre,
                    // both added at the end.
                    iTextSharp.text.pdf.PdfPTable tabelaMestre = new iTextSharp.text.pdf.PdfPTable(1);
                    tabelaMestre.DefaultCell.Border = iTextSharp.text.Rectangle.NO_BORDER;
                    tabelaMestre.HorizontalAlignment = 0;
                    tabelaMestre.SpacingBefore = 0;
                    // With a single column the relative width of 80 has no effect; WidthPercentage
                    // sets the actual width.
                    float[] widths = new float[] { 80f };
                    tabelaMestre.SetWidths(widths);
                    tabelaMestre.WidthPercentage = 35;

                    // Every section below is appended to this single cell, so the order of the
                    // AddElement calls is the order on paper.
                    var celulaMestre = new PdfPCell();
                    celulaMestre.VerticalAlignment = 5;
                    celulaMestre.HorizontalAlignment = 0;
                    
                    celulaMestre.Border = iTextSharp.text.Rectangle.NO_BORDER;
                    celulaMestre.Padding = 0;

                    // Holds only the logo, and is added to the outer table before celulaMestre so
                    // the logo prints above the header.
                    var tabelaMestreDireita = new iTextSharp.text.pdf.PdfPTable(1);
                    tabelaMestreDireita.DefaultCell.Border = iTextSharp.text.Rectangle.NO_BORDER;
                    tabelaMestreDireita.HorizontalAlignment = 1;
                    tabelaMestreDireita.SpacingBefore = 0;
                    float[] widthsMestreDireita = new float[] { 80f };
                    tabelaMestreDireita.SetWidths(widthsMestreDireita);
                    tabelaMestreDireita.WidthPercentage = 35;

                    // Two rules reused throughout: _divisoria separates sections, and the shorter,
                    // right-aligned linhaPercentual is drawn above a TOTAL row.
                    Paragraph _divisoria = new Paragraph("------------------------------------------------------------------------------------------------------", new Font(arial.BaseFont, 6f, TextoRegular));
                    Paragraph linhaPercentual = new Paragraph("-------------------------------------------------", new Font(arial.BaseFont, 6, TextoRegular));
                    linhaPercentual.Alignment = Element.ALIGN_RIGHT;

                    // The logo is looked up with the location's CNPJ digits and becomes the logo
                    // table's only cell.
                    var logo = empresaAppService.retornaLogoMarca(local.loc_cnpj.Numero);
                    tabelaMestreDireita.AddCell(logo);
                    var logoEmpresa = "iVBORw0KGgoAAAANSUhEUgAAAFQAAAASCAYAAADFavmwAAAGLklEQVR4Ae1YeWwUZRSfiqhBjsghxoKK7W4ViUb+UDSoeBhFFA8QMWoQ1FRAK273CGoUBUXxIJIYkSggBGkY6lq73RnBAxJAooJGEI0QRI6ldI/lTrF063u73+z85nXa3T9M/7LJSzPf+963837f7x1vtLa2trx4g9FxFSGzzSEB08c6lAGhul6kO23vMzbmdP+L46EiaLwlASWJSiNPwBwl9szv0pf+PH2VFk7PLSjLG8+1bVKzO9j3olabmqB9tvc819+ate5MNzs67w2SEL3LWG1RrIc7oCHzOxdAj5dM0M9yMDlkhMSeh7sY0HfJqbYC0pTfrzcOKWL/cZKqdr9VG7+6kC29T1wLpyY6ACXQuhEwRxkgKV5/9EYnoGatQx80yroSUHJiWxEARYCdD6m1wqKAAdvKIm1btdrkbXnD8kBkGIAkxHjNmRrM/aCPl9Bfl4GpJ0vp5TPgyJ/ktL+drE6Mggt4z8mo5HiSERyu9LxZALNBXN5i1BNo4wj00SRP0fPvgqlfQ0EypiCIxMI1+eeguSkPpi9SKgBvcHOcQR44Xe9ZUjLrjP8W0Kae5Mwwm3WpBUUwegM4flibZb8TgXCxADQmbLcDe/e4XG4L2B4FQM2FCJQAuKWsUu+j8uwDgr2vIIieQHQCnbWWdCfUnn9INlC3MMZOGdHJtPY9C11cBJj/OK9ZUh4In29FD64P8ddfRs69rpx4tFMwF23pTntOgtNrnPpYD8GyX/O6FcneHMqgX+WSz+OgP4l58WcAqrm0sr4H/T9srRFQ9+YANd5EQMv90dG8zoDTswk6KRlPyByruolnYf0gFMV1aFMWMK9U71YFF7i7hBhGL78r50Tc23kBiw93ApaaLRg4XeTQV21d4hZh61c6LHYZvIysQoHXYrPT3KwcrIO1BS6dQGbQM+F+uYJmfAvrhxg0kvsZADhjreoSHpGA8jn4DiyeUMPN6jd1SEVzKNSuAUf3k+xzyOrktXaVTk+VgHHx4DxKz58IBm7XFid6AftmOmxXp2/I61bG+tNZ68XZc7LKMr85UuTP95XjM2B9h0snsJP3EfOmwdpJr98YarPOWAa5+AfF0LskoHTGYxYD84AGzQcVoI3W2qUhs0IWGSGnnaCklgi9qw3tW6bp+/qKCh8WgH1B/2tI1pAcE2fsY/usIU9DCCgziNc55ByMCTbcKfLsCuXwTmDhwuxlVBkDVKg2ywGABoPrJKDAwpkWUynXPl1WHfXihXBBYVZKUDDsREjv6BRMBq0mcWEHxSzWqS12GuHk5Vkb5UyNAzjfl+VWkaHnJqzoTkCjzzFjRK482kE/u63UX9+fz+WigoAS+Gcrm4ynum4w/Y+py3mJwH8CIqeK2yFwZBKF7iAUDkU7x6X7iJDekptw0n+IS5jWDsya1OACIJ4i2ZTNwUv3nOOYlDDMZF9JrFiF4YwgMdO8AeMeXBPSTCCs55QwZPLS/I9y9UZAmfnYntH7/GIxmuyXWp0G25EDC/NOrTw0sNOCRLlShKwvx7wD/eg5AbpDmq53Q1uVY7F3naHVNF6SbbP0pgt4JHX9TXQO+0roT6d2ANYpBkm2UZT3nvRUN1zP0xPnXNcetXJRdwSUQPtI2T6vLvErflb59y/Fzgi3QNCm7C5iRH1BsGok6D5GnSpkGO7zUG+FdCEhwKJ3i7z4Mm6QIQ3yI+sJhOGiL61G+3zOpIFAfDc4pmz+JklZ4Y6FjEDcan/1MibyhAJsW58Nfyl6cqgNSqoOQGnBjxgE0BTB3oADGDpfDgNFAcpjpYNhfvMOuQlHTZAPrG8A5PguWG8lqaPC9g4Do9JJK+XJ3uLMveIiNsKQ8bZaz6hUcIRbO3Ly0yIKxFxg2UFY3yoAGyYArRdfmI7jSFn0JCea8cxFPr2vC6DLXeb7SeJz3gm5Byr/b3ge5knoLGbAZ0S/sF/CiZ+cO1IQ0NrEfR2MlB86HKecyaMiAJpmFsLnQddLKiQM1jc8JSmJuG0iZ8ezHqU8GPE4wtpXfwW3UQTUAdX2UEgbP9HeeRWhBsg/yELDsIR+YxCMprejjlOGmniMgkIFQxWVEbhOII1pn2NT8517ktl3oHx6qzj3pmIB/Re6yqG5fC8+YQAAAABJRU5ErkJggg==";
                    var LogoEmpresaAbrir = Convert.FromBase64String(logoEmpresa);
                    // The fixed leading of 6 keeps the company name tight against the next line.
                    Paragraph EmpresaTxt = new Paragraph(empresa.emp_razaosocial, new Font(arial.BaseFont, 8, TextoNegrito));
                    EmpresaTxt.SetLeading(6, 0);
                    string CnpjMascarado = "";
                    // The mask needs exactly 14 digits: "12345678000195" prints as
                    // 12.345.678/0001-95, and leading zeros survive because every position is a 0
                    // placeholder. Any other length prints an empty CNPJ.
                    if (local.loc_cnpj.Numero.Length == 14)
                        CnpjMascarado = Convert.ToUInt64(local.loc_cnpj.Numero).ToString(@"00\.000\.000\/0000\-00");
                    else
                        CnpjMascarado = "";

                    // There is no length check: ten digits such as 1133334444 print as (11)
                    // 3333-4444. Extra leading digits fall into the first group, so 11933334444
                    // prints as (119) 3333-4444. Text that is not a number throws.
                    string TelefoneMascarado = Convert.ToUInt64(local.loc_telefone).ToString(@"\(00) 0000\-0000");
                    // With an empty mask the line still reads "CNPJ: ".
                    Paragraph EmpresaCnpj = new Paragraph("CNPJ: " + CnpjMascarado, new Font(arial.BaseFont, 7, TextoNegrito));

                    Paragraph EmpresaEndereco = new Paragraph("Rua: " + endereco.log_logradouro + ", Número: " + local.loc_numeroestabelecimento, new Font(arial.BaseFont, 7f, TextoNegrito));
                    Paragraph EmpresaEndereco2 = new Paragraph("Bairro: " + endereco.bai_nome + ", Cidade: " + endereco.cid_descricao + "," + endereco.est_sigla, new Font(arial.BaseFont, 7, TextoNegrito));

                    Paragraph EmpresaTelefone = new Paragraph("Fone: " +  TelefoneMascarado, new Font(arial.BaseFont, 7, TextoRegular));
                   
                    Paragraph titulo = new Paragraph("RELATÓRIO DE FECHAMENTO DE CAIXA", new Font(arial.BaseFont, 8, TextoNegrito));

                    // Each paragraph carries its own alignment because, once content is added with
                    // AddElement, iTextSharp ignores the cell's HorizontalAlignment and uses the
                    // alignment of the elements inside it.
                    titulo.Alignment = Element.ALIGN_CENTER;
                    EmpresaTxt.Alignment = Element.ALIGN_CENTER;
                    EmpresaCnpj.Alignment = Element.ALIGN_CENTER;
                    EmpresaEndereco.Alignment = Element.ALIGN_CENTER;
                    EmpresaEndereco2.Alignment = Element.ALIGN_CENTER;
                    EmpresaTelefone.Alignment = Element.ALIGN_CENTER;

                    celulaMestre.AddElement(EmpresaTxt);
                    celulaMestre.AddElement(EmpresaCnpj);
                    celulaMestre.AddElement(EmpresaEndereco);
                    celulaMestre.AddElement(EmpresaEndereco2);
                    celulaMestre.AddElement(EmpresaTelefone);
                    celulaMestre.AddElement(_divisoria);
                    celulaMestre.AddElement(titulo);

                    // Shows the opening time together with the terminal's register number.
                    Paragraph movimentoDia = new Paragraph("Movimento do dia: " + string.Format(("{0:dd/MM/yyyy HH:mm}"), controleCaixa.ctx_datahoraabertura) + "  Caixa : "+ pdv.pdv_numerocaixa.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                    celulaMestre.AddElement(movimentoDia);

                    // For a session with no closing time, the second date prints empty, since a
                    // null argument formats as an empty string.
                    Paragraph periodo = new Paragraph("Período de: " + string.Format(("{0:dd/MM/yyyy HH:mm}"), controleCaixa.ctx_datahoraabertura) + "  às : " + string.Format(("{0:dd/MM/yyyy HH:mm}"), controleCaixa.ctx_datahorafechamento), new Font(arial.BaseFont, 7, TextoRegular));
                    celulaMestre.AddElement(periodo);

                    // Two equal columns: cells fill left to right, so labels and values must be
                    // added in pairs or every later row shifts. All two-column tables below reuse
                    // the same widths array.
                    var tabelaAssinaturaResponsavel = new iTextSharp.text.pdf.PdfPTable(2);
                    tabelaAssinaturaResponsavel.HorizontalAlignment = 0;

                    float[] widthsTabelaAssinaturaResponsavel = new float[] { 50f, 50f };
                    tabelaAssinaturaResponsavel.SetWidths(widthsTabelaAssinaturaResponsavel);
                    // WidthPercentage 100 makes each inner table fill celulaMestre, which is
                    // itself the 35% outer column.
                    tabelaAssinaturaResponsavel.WidthPercentage = 100;

                    var celulaDireitaTabelaAssinaturaResponsavel = new PdfPCell();
                    celulaDireitaTabelaAssinaturaResponsavel.HorizontalAlignment = 0;
                    celulaDireitaTabelaAssinaturaResponsavel.Border = PdfPCell.NO_BORDER;
                    celulaDireitaTabelaAssinaturaResponsavel.Padding = 0;

                    // The operator shown is the user recorded when the session was opened; closing
                    // does not change usu_id.
                    Paragraph textoResponsavel = new Paragraph("Operador do Caixa: ", new Font(arial.BaseFont, 7, TextoRegular));
                    textoResponsavel.Alignment = Element.ALIGN_LEFT;
                    celulaDireitaTabelaAssinaturaResponsavel.AddElement(textoResponsavel);
                    tabelaAssinaturaResponsavel.AddCell(celulaDireitaTabelaAssinaturaResponsavel);

                    var celulaEsquerdaTabelaAssinaturaResponsavel = new PdfPCell();
                    celulaEsquerdaTabelaAssinaturaResponsavel.HorizontalAlignment = 5;
                    celulaEsquerdaTabelaAssinaturaResponsavel.Border = PdfPCell.NO_BORDER;
                    celulaEsquerdaTabelaAssinaturaResponsavel.Padding = 0;

                    Paragraph campoResponsavel = new Paragraph(usuario.usu_nome, new Font(arial.BaseFont, 7, TextoRegular));
                    campoResponsavel.Alignment = Element.ALIGN_RIGHT;

                    celulaEsquerdaTabelaAssinaturaResponsavel.AddElement(campoResponsavel);
                    tabelaAssinaturaResponsavel.AddCell(celulaEsquerdaTabelaAssinaturaResponsavel);

                    var celulaDireitaTabelaAssinaturaVendedor = new PdfPCell();
                    celulaDireitaTabelaAssinaturaVendedor.HorizontalAlignment = 0;
                    celulaDireitaTabelaAssinaturaVendedor.Border = PdfPCell.NO_BORDER;
                    celulaDireitaTabelaAssinaturaVendedor.Padding = 0;

                    Paragraph textoAberturaCaixa = new Paragraph("ABERTURA DO CAIXA: ", new Font(arial.BaseFont, 7, TextoRegular));
                    textoAberturaCaixa.Alignment = Element.ALIGN_LEFT;
                    celulaDireitaTabelaAssinaturaVendedor.AddElement(textoAberturaCaixa);
                    tabelaAssinaturaResponsavel.AddCell(celulaDireitaTabelaAssinaturaVendedor);

                    var celulaEsquerdaTabelaAssinaturaVendedor = new PdfPCell();
                    celulaEsquerdaTabelaAssinaturaVendedor.HorizontalAlignment = 5;
                    celulaEsquerdaTabelaAssinaturaVendedor.Border = PdfPCell.NO_BORDER;
                    celulaEsquerdaTabelaAssinaturaVendedor.Padding = 0;
                    var descontow = "R$ ";
                    var RealAberturaCaixa = controleCaixa.ctx_valorabertura;
                    // The opening value is printed as stored, without rounding, and its decimal
                    // separator follows the current culture.
                    Paragraph campoAberturaCaixa = new Paragraph(descontow + RealAberturaCaixa.ToString(), new Font(arial.BaseFont, 7, TextoNegrito));
                    campoAberturaCaixa.Alignment = Element.ALIGN_RIGHT;

                    celulaEsquerdaTabelaAssinaturaVendedor.AddElement(campoAberturaCaixa);
                    tabelaAssinaturaResponsavel.AddCell(celulaEsquerdaTabelaAssinaturaVendedor);

                    celulaMestre.AddElement(tabelaAssinaturaResponsavel);

                    // The totals section starts after a divider.
                    Paragraph totalizadoresTitulo = new Paragraph("TOTALIZADORES", new Font(arial.BaseFont, 8, TextoNegrito));
                    totalizadoresTitulo.Alignment = Element.ALIGN_CENTER;
                    celulaMestre.AddElement(_divisoria);
                    celulaMestre.AddElement(totalizadoresTitulo);

                    // qtdeVendas counts every note the location emitted in the window, whatever
                    // its status.
                    Paragraph qtdeVendas = new Paragraph("Quantidade vendas no periodo: " + totalizadores.qtdeVendas.ToString(), new Font(arial.BaseFont, 7, TextoRegular)); 
                    celulaMestre.AddElement(qtdeVendas);
                    
                    // The first and last note numbers are chosen by emission time; both print
                    // empty when the window has no notes.
                    Paragraph faixaNfce = new Paragraph("Nº NFC-e : " + totalizadores.numeroPrimeiraNfce.ToString() + " à Nº NFC-e : " + totalizadores.numeroUltimaNfce.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                    celulaMestre.AddElement(faixaNfce);

                    // Four label/value rows follow: gross sale, cancellations, discounts and
                    // surcharges.
                    var tabelaVendas = new iTextSharp.text.pdf.PdfPTable(2);
                    tabelaAssinaturaResponsavel.HorizontalAlignment = 0;
                    tabelaVendas.SetWidths(widthsTabelaAssinaturaResponsavel);
                    tabelaVendas.WidthPercentage = 100;

                    var celulaEsquerdaTabelaVendaBruta = new PdfPCell();
                    celulaEsquerdaTabelaVendaBruta.HorizontalAlignment = 0;
                    celulaEsquerdaTabelaVendaBruta.Border = PdfPCell.NO_BORDER;
                    celulaEsquerdaTabelaVendaBruta.Padding = 0;

                    Paragraph textoVendaBruta = new Paragraph("Venda Bruta: ", new Font(arial.BaseFont, 7f, TextoRegular));
                    textoVendaBruta.Alignment = Element.ALIGN_LEFT;
                    celulaEsquerdaTabelaVendaBruta.AddElement(textoVendaBruta);
                    tabelaVendas.AddCell(celulaEsquerdaTabelaVendaBruta);

                    var celulaDireitaTabelaVendaBruta = new PdfPCell();
                    celulaDireitaTabelaVendaBruta.HorizontalAlignment = 5;
                    celulaDireitaTabelaVendaBruta.Border = PdfPCell.NO_BORDER;
                    celulaDireitaTabelaVendaBruta.Padding = 0;
                    var RealVendaBruta = "R$ ";
                    // Rounded to two decimals before printing, like the other figures in this
                    // table.
                    RealVendaBruta += Convert.ToString(ValorHelper.Arredondar(totalizadores.valorVendaBruta, 2));

                    Paragraph campoVendaBruta = new Paragraph(RealVendaBruta.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                    campoVendaBruta.Alignment = Element.ALIGN_RIGHT;

                    celulaDireitaTabelaVendaBruta.AddElement(campoVendaBruta);
                    tabelaVendas.AddCell(celulaDireitaTabelaVendaBruta);

                    var celulaEsquerdaTabelaCancelamento = new PdfPCell();
                    celulaEsquerdaTabelaCancelamento.HorizontalAlignment = 0;
                    celulaEsquerdaTabelaCancelamento.Border = PdfPCell.NO_BORDER;
                    celulaEsquerdaTabelaCancelamento.Padding = 0;

                    Paragraph textoCancelamento = new Paragraph("Cancelamento: ", new Font(arial.BaseFont, 7f, TextoRegular));
                    textoCancelamento.Alignment = Element.ALIGN_LEFT;
                    celulaEsquerdaTabelaCancelamento.AddElement(textoCancelamento);
                    tabelaVendas.AddCell(celulaEsquerdaTabelaCancelamento);

                    var celulaDireitaTabelaCancelamento = new PdfPCell();
                    celulaDireitaTabelaCancelamento.HorizontalAlignment = 5;
                    celulaDireitaTabelaCancelamento.Border = PdfPCell.NO_BORDER;
                    celulaDireitaTabelaCancelamento.Padding = 0;
                    var realCancelamento = "R$ ";
                    realCancelamento += Convert.ToString(ValorHelper.Arredondar(totalizadores.valorCancelamentos, 2));
                    Paragraph campoCancelamento = new Paragraph(realCancelamento.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                    campoCancelamento.Alignment = Element.ALIGN_RIGHT;

                    celulaDireitaTabelaCancelamento.AddElement(campoCancelamento);
                    tabelaVendas.AddCell(celulaDireitaTabelaCancelamento);

                    var celulaEsquerdaTabelaDesconto = new PdfPCell();
                    celulaEsquerdaTabelaDesconto.HorizontalAlignment = 0;
                    celulaEsquerdaTabelaDesconto.Border = PdfPCell.NO_BORDER;
                    celulaEsquerdaTabelaDesconto.Padding = 0;

                    Paragraph textoDescontos = new Paragraph("Descontos: ", new Font(arial.BaseFont, 7f, TextoRegular));
                    textoDescontos.Alignment = Element.ALIGN_LEFT;
                    celulaEsquerdaTabelaDesconto.AddElement(textoDescontos);
                    tabelaVendas.AddCell(celulaEsquerdaTabelaDesconto);

                    var celulaDireitaTabelaDesconto = new PdfPCell();
                    celulaDireitaTabelaDesconto.HorizontalAlignment = 5;
                    celulaDireitaTabelaDesconto.Border = PdfPCell.NO_BORDER;
                    celulaDireitaTabelaDesconto.Padding = 0;
                    var RealDescontos = "R$ ";
                    RealDescontos += Convert.ToString(ValorHelper.Arredondar(totalizadores.valorDescontos, 2));
                    Paragraph campoDescontos = new Paragraph(RealDescontos.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                    campoDescontos.Alignment = Element.ALIGN_RIGHT;

                    celulaDireitaTabelaDesconto.AddElement(campoDescontos);
                    tabelaVendas.AddCell(celulaDireitaTabelaDesconto);

                    var celulaEsquerdaTabelaAcrescimo = new PdfPCell();
                    celulaEsquerdaTabelaAcrescimo.HorizontalAlignment = 0;
                    celulaEsquerdaTabelaAcrescimo.Border = PdfPCell.NO_BORDER;
                    celulaEsquerdaTabelaAcrescimo.Padding = 0;

                    Paragraph textoAcrescimos = new Paragraph("Acréscimos: ", new Font(arial.BaseFont, 7f, TextoRegular));
                    textoAcrescimos.Alignment = Element.ALIGN_LEFT;
                    celulaEsquerdaTabelaAcrescimo.AddElement(textoAcrescimos);
                    tabelaVendas.AddCell(celulaEsquerdaTabelaAcrescimo);

                    var celulaDireitaTabelaAcrescimo = new PdfPCell();
                    celulaDireitaTabelaAcrescimo.HorizontalAlignment = 5;
                    celulaDireitaTabelaAcrescimo.Border = PdfPCell.NO_BORDER;
                    celulaDireitaTabelaAcrescimo.Padding = 0;
                    var RealAcrescimo = "R$ ";
                    RealAcrescimo += Convert.ToString(ValorHelper.Arredondar(totalizadores.valorAcrescimos, 2));

                    Paragraph campoAcrescimos = new Paragraph(RealAcrescimo.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                    campoAcrescimos.Alignment = Element.ALIGN_RIGHT;

                    celulaDireitaTabelaAcrescimo.AddElement(campoAcrescimos);
                    tabelaVendas.AddCell(celulaDireitaTabelaAcrescimo);


                    celulaMestre.AddElement(tabelaVendas);
                    celulaMestre.AddElement(linhaPercentual);



                    // Net sale sits in its own table under the short rule, as the result line for
                    // the rows above.
                    var tabelaVendasLiquidaTitulo = new iTextSharp.text.pdf.PdfPTable(2);
                    tabelaVendasLiquidaTitulo.HorizontalAlignment = 0;
                    tabelaVendasLiquidaTitulo.SetWidths(widthsTabelaAssinaturaResponsavel);
                    tabelaVendasLiquidaTitulo.WidthPercentage = 100;

                    var celulaDireitaTabelaVendaLiquida = new PdfPCell();
                    celulaDireitaTabelaVendaLiquida.HorizontalAlignment = 0;
                    celulaDireitaTabelaVendaLiquida.Border = PdfPCell.NO_BORDER;
                    celulaDireitaTabelaVendaLiquida.Padding = 0;

                    Paragraph textoVendaLiquida = new Paragraph("Venda Liquída : ", new Font(arial.BaseFont, 7f, TextoRegular));
                    textoVendaLiquida.Alignment = Element.ALIGN_LEFT;
                    celulaDireitaTabelaVendaLiquida.AddElement(textoVendaLiquida);
                    tabelaVendasLiquidaTitulo.AddCell(celulaDireitaTabelaVendaLiquida);

                    var celulaEsquerdaTabelaVendaLiquida = new PdfPCell();
                    celulaEsquerdaTabelaVendaLiquida.HorizontalAlignment = 5;
                    celulaEsquerdaTabelaVendaLiquida.Border = PdfPCell.NO_BORDER;
                    celulaEsquerdaTabelaVendaLiquida.Padding = 0;
                    var RealVendaLiquida = "R$ ";
                    // Net sale is the valorVendaLiquida total from the totals query, rounded to
                    // two decimals.
                    RealVendaLiquida += Convert.ToString(ValorHelper.Arredondar(totalizadores.valorVendaLiquida, 2));
                    Paragraph campoVendaLiquida = new Paragraph(RealVendaLiquida.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                    campoVendaLiquida.Alignment = Element.ALIGN_RIGHT;

                    celulaEsquerdaTabelaVendaLiquida.AddElement(campoVendaLiquida);
                    tabelaVendasLiquidaTitulo.AddCell(celulaEsquerdaTabelaVendaLiquida);

                    celulaMestre.AddElement(tabelaVendasLiquidaTitulo);
                    
                    // The sales payment block appears only when at least one payment form has
                    // notes in the window.
                    if (FormasPagamento.Count > 0)
                    {
                        Paragraph textoFormasPagamento = new Paragraph("MEIO DE PAGAMENTO DAS VENDAS", new Font(arial.BaseFont, 8, TextoNegrito));
                        textoFormasPagamento.Alignment = Element.ALIGN_CENTER;
                        celulaMestre.AddElement(_divisoria);
                        celulaMestre.AddElement(textoFormasPagamento);
                        // Each form adds one label cell and one value cell, giving one row per
                        // form.
                        var tabelaFormasPagamento = new iTextSharp.text.pdf.PdfPTable(2);
                        tabelaFormasPagamento.HorizontalAlignment = 0;
                        tabelaFormasPagamento.SetWidths(widthsTabelaAssinaturaResponsavel);
                        tabelaFormasPagamento.WidthPercentage = 100;

                        // Each row prints the raw nfp_valor, while the running total is rounded
                        // once after the loop. Rows of 19.90 and 30.10 give a total of 50.00.
                        decimal totalPagamentos = 0;

                        foreach (NotaFiscalFormaPagamentoDTO item in FormasPagamento)
                        {
                            var celulaEsquerdaFormasPagamento = new PdfPCell();
                            celulaEsquerdaFormasPagamento.HorizontalAlignment = 0;
                            celulaEsquerdaFormasPagamento.Border = PdfPCell.NO_BORDER;
                            celulaEsquerdaFormasPagamento.Padding = 0;

                            Paragraph descontoFormaPagamentoDireito = new Paragraph(item.fpg_descricao +" : ", new Font(arial.BaseFont, 7f, TextoRegular));
                            descontoFormaPagamentoDireito.Alignment = Element.ALIGN_LEFT;
                            celulaEsquerdaFormasPagamento.AddElement(descontoFormaPagamentoDireito);
                            tabelaFormasPagamento.AddCell(celulaEsquerdaFormasPagamento);

                            var celulaDireitaFormasPagamento = new PdfPCell();
                            celulaDireitaFormasPagamento.HorizontalAlignment = 5;
                            celulaDireitaFormasPagamento.Border = PdfPCell.NO_BORDER;
                            celulaDireitaFormasPagamento.Padding = 0;
                            var descontow1 = "R$ ";
                            var valor1 = item.nfp_valor;
                            Paragraph descontoFormaPagamentoDireito1 = new Paragraph(descontow1 + valor1.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                            descontoFormaPagamentoDireito1.Alignment = Element.ALIGN_RIGHT;

                            celulaDireitaFormasPagamento.AddElement(descontoFormaPagamentoDireito1);
                            tabelaFormasPagamento.AddCell(celulaDireitaFormasPagamento);
                            totalPagamentos = totalPagamentos + item.nfp_valor;                            
                        }
                        celulaMestre.AddElement(tabelaFormasPagamento);
                        celulaMestre.AddElement(linhaPercentual);


                        var tabelaTotalPagamentos = new iTextSharp.text.pdf.PdfPTable(2);
                        tabelaTotalPagamentos.HorizontalAlignment = 0;
                        tabelaTotalPagamentos.SetWidths(widthsTabelaAssinaturaResponsavel);
                        tabelaTotalPagamentos.WidthPercentage = 100;
                        var celulaEsquerdaTotalPagamentos = new PdfPCell();
                        celulaEsquerdaTotalPagamentos.HorizontalAlignment = 0;
                        celulaEsquerdaTotalPagamentos.Border = PdfPCell.NO_BORDER;
                        celulaEsquerdaTotalPagamentos.Padding = 0;

                        Paragraph textoTotalPagamentos = new Paragraph("TOTAL : ", new Font(arial.BaseFont, 7f, TextoRegular));
                        textoTotalPagamentos.Alignment = Element.ALIGN_LEFT;
                        celulaEsquerdaTotalPagamentos.AddElement(textoTotalPagamentos);
                        tabelaTotalPagamentos.AddCell(celulaEsquerdaTotalPagamentos);

                        var celulaDireitaTotalPagamentos = new PdfPCell();
                        celulaDireitaTotalPagamentos.HorizontalAlignment = 5;
                        celulaDireitaTotalPagamentos.Border = PdfPCell.NO_BORDER;
                        celulaDireitaTotalPagamentos.Padding = 0;
                        var RealTotalPagamentos = "R$ ";
                        // Rounded once after summing, not row by row.
                        totalPagamentos = ValorHelper.Arredondar(totalPagamentos, 2);
                        Paragraph campoTotalPagamentos = new Paragraph(RealTotalPagamentos + totalPagamentos.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                        campoTotalPagamentos.Alignment = Element.ALIGN_RIGHT;

                        celulaDireitaTotalPagamentos.AddElement(campoTotalPagamentos);
                        tabelaTotalPagamentos.AddCell(celulaDireitaTotalPagamentos);
                        celulaMestre.AddElement(tabelaTotalPagamentos);
                    }

                    // Manual entries are listed with the higher mcc_entradasaida codes first. Code
                    // 1 is printed with " - " and subtracted; any other code is printed with " + "
                    // and added. An entry with code 1 of 30.00 and one with another code of 100.00
                    // give a total of 70.00.
                    if (movimentosEntradasSaidas.Count > 0)
                    {
                        Paragraph textoFormasPagamento = new Paragraph("ENTRADAS/SAÍDAS", new Font(arial.BaseFont, 8, TextoNegrito));
                        textoFormasPagamento.Alignment = Element.ALIGN_CENTER;
                        celulaMestre.AddElement(_divisoria);
                        celulaMestre.AddElement(textoFormasPagamento);
                        // These names repeat those of the sales block, but each block declares
                        // them inside its own if, so they do not clash.
                        var tabelaFormasPagamento = new iTextSharp.text.pdf.PdfPTable(2);
                        tabelaFormasPagamento.HorizontalAlignment = 0;
                        tabelaFormasPagamento.SetWidths(widthsTabelaAssinaturaResponsavel);
                        tabelaFormasPagamento.WidthPercentage = 100;

                        decimal totalEntradadas=0;
                        // Reset on every row, so each row carries the sign of its own code.
                        string sinal = " + ";
                        foreach (MovimentoCaixaDTO item in movimentosEntradasSaidas.OrderByDescending(m=>m.mcc_entradasaida))
                        {
                            if (item.mcc_entradasaida==1)
                            {
                             totalEntradadas=totalEntradadas - item.mcc_valor;
                                sinal = " - ";
                            }
                            else{
                                totalEntradadas=totalEntradadas + item.mcc_valor;
                                sinal = " + ";
                            }
                            
                            var celulaEsquerdaFormasPagamento = new PdfPCell();
                            celulaEsquerdaFormasPagamento.HorizontalAlignment = 0;
                            celulaEsquerdaFormasPagamento.Border = PdfPCell.NO_BORDER;
                            celulaEsquerdaFormasPagamento.Padding = 0;

                            // The left cell shows the complement, or the management account's
                            // short description chosen by RetornaLancamentosEntradaSaidaCaixa.
                            Paragraph descontoFormaPagamentoDireito = new Paragraph(item.mcc_complemento + " : ", new Font(arial.BaseFont, 7f, TextoRegular));
                            descontoFormaPagamentoDireito.Alignment = Element.ALIGN_LEFT;
                            celulaEsquerdaFormasPagamento.AddElement(descontoFormaPagamentoDireito);
                            tabelaFormasPagamento.AddCell(celulaEsquerdaFormasPagamento);

                            var celulaDireitaFormasPagamento = new PdfPCell();
                            celulaDireitaFormasPagamento.HorizontalAlignment = 5;
                            celulaDireitaFormasPagamento.Border = PdfPCell.NO_BORDER;
                            celulaDireitaFormasPagamento.Padding = 0;
                            var descontow1 = sinal + "R$ ";
                            var valor1 = item.mcc_valor;
                            Paragraph descontoFormaPagamentoDireito1 = new Paragraph(descontow1 + valor1.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                            descontoFormaPagamentoDireito1.Alignment = Element.ALIGN_RIGHT;

                            celulaDireitaFormasPagamento.AddElement(descontoFormaPagamentoDireito1);
                            tabelaFormasPagamento.AddCell(celulaDireitaFormasPagamento);
                           }
                        celulaMestre.AddElement(tabelaFormasPagamento);
                        celulaMestre.AddElement(linhaPercentual);


                        var tabelaTotalEntradas = new iTextSharp.text.pdf.PdfPTable(2);
                        tabelaTotalEntradas.HorizontalAlignment = 0;
                        tabelaTotalEntradas.SetWidths(widthsTabelaAssinaturaResponsavel);
                        tabelaTotalEntradas.WidthPercentage = 100;
                        var celulaEsquerdaTotalEntradas = new PdfPCell();
                        celulaEsquerdaTotalEntradas.HorizontalAlignment = 0;
                        celulaEsquerdaTotalEntradas.Border = PdfPCell.NO_BORDER;
                        celulaEsquerdaTotalEntradas.Padding = 0;

                        Paragraph textoTotalEntradas = new Paragraph("TOTAL : ", new Font(arial.BaseFont, 7f, TextoRegular));
                        textoTotalEntradas.Alignment = Element.ALIGN_LEFT;
                        celulaEsquerdaTotalEntradas.AddElement(textoTotalEntradas);
                        tabelaTotalEntradas.AddCell(celulaEsquerdaTotalEntradas);
                        var celulaDireitaTotalEntradas = new PdfPCell();
                        celulaDireitaTotalEntradas.HorizontalAlignment = 5;
                        celulaDireitaTotalEntradas.Border = PdfPCell.NO_BORDER;
                        celulaDireitaTotalEntradas.Padding = 0;
                        // Printed without rounding, unlike the other totals.
                        Paragraph campoTotalEntradas = new Paragraph("R$ "+ totalEntradadas.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                        campoTotalEntradas.Alignment = Element.ALIGN_RIGHT;

                        celulaDireitaTotalEntradas.AddElement(campoTotalEntradas);
                        tabelaTotalEntradas.AddCell(celulaDireitaTotalEntradas);
                        celulaMestre.AddElement(tabelaTotalEntradas);
                    }
                    

                    // Installment receipts per payment form are totalled the same way as the sales
                    // block: rows print unrounded and the total is rounded once.
                    if (FormasPagamentoRecebimentoParcelas.Count > 0)
                    {
                        Paragraph textoFormasPagamento = new Paragraph("RECEBIMENTO DE PARCELAS", new Font(arial.BaseFont, 8, TextoNegrito));
                        textoFormasPagamento.Alignment = Element.ALIGN_CENTER;
                        celulaMestre.AddElement(_divisoria);
                        celulaMestre.AddElement(textoFormasPagamento);
                        var tabelaFormasPagamento = new iTextSharp.text.pdf.PdfPTable(2);
                        tabelaFormasPagamento.HorizontalAlignment = 0;
                        tabelaFormasPagamento.SetWidths(widthsTabelaAssinaturaResponsavel);
                        tabelaFormasPagamento.WidthPercentage = 100;

                        decimal totalPagamentos = 0;

                        foreach (FormaPagamentoMovimentoCaixaDTO item in FormasPagamentoRecebimentoParcelas)
                        {
                            var celulaEsquerdaFormasPagamento = new PdfPCell();
                            celulaEsquerdaFormasPagamento.HorizontalAlignment = 0;
                            celulaEsquerdaFormasPagamento.Border = PdfPCell.NO_BORDER;
                            celulaEsquerdaFormasPagamento.Padding = 0;

                            Paragraph descontoFormaPagamentoDireito = new Paragraph(item.fpg_descricao + " : ", new Font(arial.BaseFont, 7f, TextoRegular));
                            descontoFormaPagamentoDireito.Alignment = Element.ALIGN_LEFT;
                            celulaEsquerdaFormasPagamento.AddElement(descontoFormaPagamentoDireito);
                            tabelaFormasPagamento.AddCell(celulaEsquerdaFormasPagamento);

                            var celulaDireitaFormasPagamento = new PdfPCell();
                            celulaDireitaFormasPagamento.HorizontalAlignment = 5;
                            celulaDireitaFormasPagamento.Border = PdfPCell.NO_BORDER;
                            celulaDireitaFormasPagamento.Padding = 0;
                            var descontow1 = "R$ ";
                            var valor1 = item.valorMovimento;
                            Paragraph descontoFormaPagamentoDireito1 = new Paragraph(descontow1 + valor1.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                            descontoFormaPagamentoDireito1.Alignment = Element.ALIGN_RIGHT;

                            celulaDireitaFormasPagamento.AddElement(descontoFormaPagamentoDireito1);
                            tabelaFormasPagamento.AddCell(celulaDireitaFormasPagamento);
                            // Summed from valorMovimento as returned, the same figure printed on
                            // the row.
                            totalPagamentos = totalPagamentos + item.valorMovimento;
                        }
                        celulaMestre.AddElement(tabelaFormasPagamento);
                        celulaMestre.AddElement(linhaPercentual);


                        var tabelaTotalPagamentos = new iTextSharp.text.pdf.PdfPTable(2);
                        tabelaTotalPagamentos.HorizontalAlignment = 0;
                        tabelaTotalPagamentos.SetWidths(widthsTabelaAssinaturaResponsavel);
                        tabelaTotalPagamentos.WidthPercentage = 100;
                        var celulaEsquerdaTotalPagamentos = new PdfPCell();
                        celulaEsquerdaTotalPagamentos.HorizontalAlignment = 0;
                        celulaEsquerdaTotalPagamentos.Border = PdfPCell.NO_BORDER;
                        celulaEsquerdaTotalPagamentos.Padding = 0;

                        Paragraph textoTotalPagamentos = new Paragraph("TOTAL : ", new Font(arial.BaseFont, 7f, TextoRegular));
                        textoTotalPagamentos.Alignment = Element.ALIGN_LEFT;
                        celulaEsquerdaTotalPagamentos.AddElement(textoTotalPagamentos);
                        tabelaTotalPagamentos.AddCell(celulaEsquerdaTotalPagamentos);
                        var celulaDireitaTotalPagamentos = new PdfPCell();
                        celulaDireitaTotalPagamentos.HorizontalAlignment = 5;
                        celulaDireitaTotalPagamentos.Border = PdfPCell.NO_BORDER;
                        celulaDireitaTotalPagamentos.Padding = 0;
                        var RealTotalPagamentos = "R$ ";
                        totalPagamentos = ValorHelper.Arredondar(totalPagamentos, 2);
                        Paragraph campoTotalPagamentos = new Paragraph(RealTotalPagamentos + totalPagamentos.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                        campoTotalPagamentos.Alignment = Element.ALIGN_RIGHT;

                        celulaDireitaTotalPagamentos.AddElement(campoTotalPagamentos);
                        tabelaTotalPagamentos.AddCell(celulaDireitaTotalPagamentos);
                        celulaMestre.AddElement(tabelaTotalPagamentos);
                    }
                    
                    // Transfers list each counterpart account and value, with no total row.
                    if (movimentoTransferencia.Count > 0)
                    {
                        Paragraph textoTransferencia = new Paragraph("TRANSFERÊNCIAS", new Font(arial.BaseFont, 8, TextoNegrito));
                        textoTransferencia.Alignment = Element.ALIGN_CENTER;
                        celulaMestre.AddElement(_divisoria);
                        celulaMestre.AddElement(textoTransferencia);
                        var tabelaTransferencia = new iTextSharp.text.pdf.PdfPTable(2);
                        tabelaTransferencia.HorizontalAlignment = 0;
                        tabelaTransferencia.SetWidths(widthsTabelaAssinaturaResponsavel);
                        tabelaTransferencia.WidthPercentage = 100;

                        // Each row names the account on the other side of the transfer, not the
                        // terminal's own account.
                        foreach (MovimentoCaixaTransferenciaDTO item in movimentoTransferencia)
                        {
                            var celulaEsquerdaTransferencia = new PdfPCell();
                            celulaEsquerdaTransferencia.HorizontalAlignment = 0;
                            celulaEsquerdaTransferencia.Border = PdfPCell.NO_BORDER;
                            celulaEsquerdaTransferencia.Padding = 0;

                            Paragraph descontoTransferenciaDireito = new Paragraph(item.ctc_descricao + " : ", new Font(arial.BaseFont, 7f, TextoRegular));
                            descontoTransferenciaDireito.Alignment = Element.ALIGN_LEFT;
                            celulaEsquerdaTransferencia.AddElement(descontoTransferenciaDireito);
                            tabelaTransferencia.AddCell(celulaEsquerdaTransferencia);

                            var celulaDireitaTransferencia = new PdfPCell();
                            celulaDireitaTransferencia.HorizontalAlignment = 5;
                            celulaDireitaTransferencia.Border = PdfPCell.NO_BORDER;
                            celulaDireitaTransferencia.Padding = 0;
                            var descontow1 = "R$ ";
                            var valor1 = item.mcc_valor;
                            Paragraph descontoTransferenciaDireito1 = new Paragraph(descontow1 + valor1.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                            descontoTransferenciaDireito1.Alignment = Element.ALIGN_RIGHT;

                            celulaDireitaTransferencia.AddElement(descontoTransferenciaDireito1);
                            tabelaTransferencia.AddCell(celulaDireitaTransferencia);
                        }
                        celulaMestre.AddElement(tabelaTransferencia);
                    }
                    celulaMestre.AddElement(_divisoria);
                    // Holds the optional difference rows followed by the final balance row.
                    var tabelaVendasLiquida = new iTextSharp.text.pdf.PdfPTable(2);
                    tabelaVendasLiquida.HorizontalAlignment = 0;
                    tabelaVendasLiquida.SetWidths(widthsTabelaAssinaturaResponsavel);
                    tabelaVendasLiquida.WidthPercentage = 100;
                    // The counted value and the difference appear only when the stored difference
                    // is not zero; a balanced session shows just the final balance.
                    if (controleCaixa.ctx_quebracaixa != 0)
                    {
                        var celulaEsquerdaTabelaValorDigitado = new PdfPCell();
                        celulaEsquerdaTabelaValorDigitado.HorizontalAlignment = 0;
                        celulaEsquerdaTabelaValorDigitado.Border = PdfPCell.NO_BORDER;
                        celulaEsquerdaTabelaValorDigitado.Padding = 0;

                        Paragraph textoValorDigitado = new Paragraph("VALOR INFORMADO CAIXA :", new Font(arial.BaseFont, 7f, TextoRegular));
                        textoValorDigitado.Alignment = Element.ALIGN_LEFT;
                        celulaEsquerdaTabelaValorDigitado.AddElement(textoValorDigitado);
                        tabelaVendasLiquida.AddCell(celulaEsquerdaTabelaValorDigitado);

                        var celulaDireitaTabelaValorDigitado = new PdfPCell();
                        celulaDireitaTabelaValorDigitado.HorizontalAlignment = 5;
                        celulaDireitaTabelaValorDigitado.Border = PdfPCell.NO_BORDER;
                        celulaDireitaTabelaValorDigitado.Padding = 0;
                        var RealValorDigitado = "R$ ";
                        // The counted value entered at closing, printed as stored.
                        RealValorDigitado += controleCaixa.ctx_valorfechamento.ToString();

                        Paragraph campoValorDigitado = new Paragraph(RealValorDigitado.ToString(), new Font(arial.BaseFont, 7, TextoRegular));
                        campoValorDigitado.Alignment = Element.ALIGN_RIGHT;

                        celulaDireitaTabelaValorDigitado.AddElement(campoValorDigitado);
                        tabelaVendasLiquida.AddCell(celulaDireitaTabelaValorDigitado);

                        var celulaEsquerdaTabelaDiferenca = new PdfPCell();
                        celulaEsquerdaTabelaDiferenca.HorizontalAlignment = 0;
                        celulaEsquerdaTabelaDiferenca.Border = PdfPCell.NO_BORDER;
                        celulaEsquerdaTabelaDiferenca.Padding = 0;
                        Paragraph textoDiferenca = new Paragraph("DIFERENÇA DE CAIXA : ", new Font(arial.BaseFont, 7f, TextoRegular));
                        textoDiferenca.Alignment = Element.ALIGN_LEFT;
                        celulaEsquerdaTabelaDiferenca.AddElement(textoDiferenca);
                        tabelaVendasLiquida.AddCell(celulaEsquerdaTabelaDiferenca);

                        var celulaDireitaTabelaDiferenca = new PdfPCell();
                        celulaDireitaTabelaDiferenca.HorizontalAlignment = 5;
                        celulaDireitaTabelaDiferenca.Border = PdfPCell.NO_BORDER;
                        celulaDireitaTabelaDiferenca.Padding = 0;
                        var RealDiferenca = "R$ ";
                        RealDiferenca += Convert.ToString(ValorHelper.Arredondar((decimal)controleCaixa.ctx_quebracaixa, 2));

                        Paragraph campoDiferenca = new Paragraph(RealDiferenca, new Font(arial.BaseFont, 7, TextoRegular));
                        campoDiferenca.Alignment = Element.ALIGN_RIGHT;

                        celulaDireitaTabelaDiferenca.AddElement(campoDiferenca);
                        tabelaVendasLiquida.AddCell(celulaDireitaTabelaDiferenca);


                    }
                    // The final balance row is always printed, whether or not difference rows
                    // precede it.
                    var celulaEsquerdaTabelaSaldoAtualCaixa = new PdfPCell();
                    celulaEsquerdaTabelaSaldoAtualCaixa.HorizontalAlignment = 0;
                    celulaEsquerdaTabelaSaldoAtualCaixa.Border = PdfPCell.NO_BORDER;
                    celulaEsquerdaTabelaSaldoAtualCaixa.Padding = 0;

                    Paragraph textoSaldoAtualCaixa = new Paragraph("SALDO FINAL DO CAIXA : ", new Font(arial.BaseFont, 7f, TextoRegular));
                    textoSaldoAtualCaixa.Alignment = Element.ALIGN_LEFT;
                    celulaEsquerdaTabelaSaldoAtualCaixa.AddElement(textoSaldoAtualCaixa);
                    tabelaVendasLiquida.AddCell(celulaEsquerdaTabelaSaldoAtualCaixa);

                    var celulaDireitaTabelaSaldoAtualCaixa = new PdfPCell();
                    celulaDireitaTabelaSaldoAtualCaixa.HorizontalAlignment = 5;
                    celulaDireitaTabelaSaldoAtualCaixa.Border = PdfPCell.NO_BORDER;
                    celulaDireitaTabelaSaldoAtualCaixa.Padding = 0;
                    var RealSaldoAtualCaixa = "R$ ";
                    // The final balance is the account balance from RetornaSaldoPdv, printed as
                    // returned and in bold.
                    RealSaldoAtualCaixa += Convert.ToString(saldoPdv.saldo);

                    Paragraph campoSaldoAtualCaixa = new Paragraph(RealSaldoAtualCaixa.ToString(), new Font(arial.BaseFont, 7f, TextoNegrito));
                    campoSaldoAtualCaixa.Alignment = Element.ALIGN_RIGHT;

                    celulaDireitaTabelaSaldoAtualCaixa.AddElement(campoSaldoAtualCaixa);
                    tabelaVendasLiquida.AddCell(celulaDireitaTabelaSaldoAtualCaixa);

                    celulaMestre.AddElement(tabelaVendasLiquida);

                    // Observação
                    if (!string.IsNullOrEmpty(controleCaixa.ctx_observacao))
                    {
                        celulaMestre.AddElement(_divisoria);
                        Paragraph observacao = new Paragraph(controleCaixa.ctx_observacao, new Font(arial.BaseFont, 7, TextoRegular));
                        celulaMestre.AddElement(observacao);
                    }
                    

                    // The document is built only now, once all content exists: A4 with 4-point
                    // margins and the writer bound to _ms. Open must come before Add, and Close
                    // finishes the file.
                    DocumentoPdf = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
                    DocumentoPdf.SetMargins(4, 4, 4, 4);
                    DocumentoPdf.AddCreationDate();
                    PdfWriter.GetInstance(DocumentoPdf, _ms);
                    DocumentoPdf.Open();
                    // The logo table goes in first, so it becomes the row above celulaMestre.
                    tabelaMestre.AddCell(tabelaMestreDireita);
                    tabelaMestre.AddCell(celulaMestre);
                    DocumentoPdf.Add(tabelaMestre);
                    DocumentoPdf.Close();
                }

                // Closing the document also closes _ms through the writer, and
                // MemoryStream.ToArray still returns the bytes after the stream is closed.
                return _ms.ToArray();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

   }
}
