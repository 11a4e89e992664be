/*
 * Records cash-till movements and computes balances, per-category totals and closing summaries for
 * one till session, keyed by ctx_id on MovimentoCaixa. Most methods take an optional till id and,
 * when it is null, fall back to the id returned by
 * ControleCaixaAppService.ListaControleCaixaAberto. Amounts are usually figured as movement value
 * plus interest plus fine minus discount, and most queries leave out reversed rows
 * (mvx_estornado). Balances and summaries are computed in memory over loaded entities, while the
 * breakdowns build SQL text, run it through RepositorioBase<T>.ComandoSql and return the DTO rows,
 * some serialized to JSON with Newtonsoft.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Enum;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class MovimentoCaixaAppService
    {
        /// <summary>
        /// Creates and saves a receivable-instalment payment for the open till and the logged-in
        /// user, timestamped now, and returns it. The movement type is always Entrada and the
        /// operation always BaixaParcelaReceber, whatever the caller passes.
        /// </summary>
        public MovimentoCaixa Incluir(
            decimal valorPago,
            long? idFormaPagamento,
            long? idCondicaoPagamento,
            long? idNotaFiscalMelbeTro,
            long? idParcelaMelbeTro,
            long? idNotaFiscalPdv,
            int? idParcelaPdv,
            decimal? valorDesconto,
            decimal? valorJuros, 
            decimal? valorMulta,
            long? contaGerencialIdRecebimentoParcela,
            string observacao = null,
            int? ReciboId = null
            
            )
        {
            // A fresh ControleCaixaAppService is made on each call only to look up the open till;
            // nothing else of it is kept.
            ControleCaixaAppService _controleCaixaAppService = new ControleCaixaAppService();
            // The unnamed arguments are matched by position to the MovimentoCaixa constructor, so
            // idParcelaPdv comes before idNotaFiscalPdv here; swapping them or reordering the
            // signature would silently store the values in the wrong fields.
            MovimentoCaixa movimento = new MovimentoCaixa(
                            Program.DadosLogin.codigo,
                            _controleCaixaAppService.ListaControleCaixaAberto(),
                            TipoMovimentoCaixa.Entrada,
                            OperacaoMovimentoCaixa.BaixaParcelaReceber,
                            valorPago,
                            idNotaFiscalMelbeTro,
                            idParcelaMelbeTro,
                            DateTime.Now.ToLocalTime(),
                            idParcelaPdv,
                            idNotaFiscalPdv,
                            idFormaPagamento,
                            idCondicaoPagamento,
                            valorDesconto: valorDesconto,
                            valorJuros: valorJuros,
                            valorMulta: valorMulta,
                            contaGerencialIdRecebimentoParcela: contaGerencialIdRecebimentoParcela,
                            observacao: observacao,
                            RcbId:ReciboId
                            
                            );



            // Saving happens before the return, so if the repository throws, the exception reaches
            // the caller and no movement is returned.
            _repositorioMovimentoCaixa.Incluir(movimento);


            return movimento;
        }

        /// <summary>
        /// Returns entries minus exits for a till, each movement adjusted by interest plus fine
        /// minus discount. Example: an opening entry of 100, a payment entry of 50 with 2 interest
        /// and 5 discount, and a withdrawal exit of 30 give (100 + 47) − 30 = 117.
        /// </summary>
        public decimal SaldoCaixa(int? idControleCaixa = null)
        {
            // With no id given, the open till is used, so callers can ask for the current balance
            // without knowing its id.
            if (idControleCaixa == null)
            {
                ControleCaixaAppService controleCaixaAppService = new ControleCaixaAppService();
                idControleCaixa = (int)controleCaixaAppService.ListaControleCaixaAberto();
            }

            // All movements of the till are loaded, reversed ones included; reversed rows are
            // dropped in memory by the loop filter that follows.
            var listaMovimentoCaixa = _repositorioMovimentoCaixa.Consultar<MovimentoCaixa>(m => m.ctx_id == idControleCaixa).ToList();

            decimal valorTotalEntrada = 0;
            decimal valorTotalSaida = 0;

            foreach (MovimentoCaixa m in listaMovimentoCaixa.Where(m => m.mvx_estornado == false))
            {


                // Null interest, fine or discount count as zero, so a movement with only
                // mvx_valormovimento adds exactly that value.
                decimal jrs = 0;
                if (m.mvx_valorjuros.HasValue) { jrs = m.mvx_valorjuros.Value; }

                decimal multa = 0;
                if (m.mvx_valormulta.HasValue) { multa = m.mvx_valormulta.Value; }

                decimal desc = 0;
                if (m.mvx_valordesconto.HasValue) { desc = m.mvx_valordesconto.Value; }

                // Only Entrada and Saida types are summed; a movement with any other type value
                // contributes nothing to either total.
                if (m.mvx_tipomovimento == (int)TipoMovimentoCaixa.Entrada)
                {
                    valorTotalEntrada += (m.mvx_valormovimento + jrs + multa - desc);
                }

                // Saida movements with operation Cancelamento are skipped, so recording a
                // cancellation does not lower the balance.
                if (m.mvx_tipomovimento == (int)TipoMovimentoCaixa.Saida && m.mvx_operacaomovimento != (int)OperacaoMovimentoCaixa.Cancelamento)
                {
                    valorTotalSaida += (m.mvx_valormovimento + jrs + multa - desc);
                }
            }

            // The result can be negative when exits exceed entries; there is no floor at zero.
            return valorTotalEntrada - valorTotalSaida;
        }

        /// <summary>
        /// Splits a till's non-reversed movements into opening, supply, sale, withdrawal, expense,
        /// transfer and cancellation totals on RetornaValoresCaixaPdvDTO and returns them as JSON.
        /// Only the sale and expense totals include interest, fine and discount; the other buckets
        /// add the raw movement value.
        /// </summary>
        public string RetornaValoresCaixa(int? idControleCaixa = null)
        {
            if (idControleCaixa == null)
            {
                ControleCaixaAppService controleCaixaAppService = new ControleCaixaAppService();
                idControleCaixa = (int)controleCaixaAppService.ListaControleCaixaAberto();
            }

            // Here reversed movements are filtered in the query itself rather than in the loop.
            var listaMovimentoCaixa = _repositorioMovimentoCaixa.Consultar<MovimentoCaixa>(m => m.ctx_id == idControleCaixa && m.mvx_estornado == false).ToList();

            RetornaValoresCaixaPdvDTO movimentoCaixa = new RetornaValoresCaixaPdvDTO();


            foreach (MovimentoCaixa m in listaMovimentoCaixa)
            {
                // The payment method starts as an empty instance, not null, so a movement without
                // fpg_id still passes the null test below and is judged by whatever type value the
                // new object holds.
                FormaPagamento formaPagamento = new FormaPagamento();

                if (m.fpg_id.HasValue)
                {
                    // A new repository and BancoDados are created for each movement that has a
                    // payment method, so one lookup runs per such movement.
                    RepositorioBase<FormaPagamento> IFormaPagamento = new RepositorioBase<FormaPagamento>(new BancoDados());
                    formaPagamento = IFormaPagamento.BuscarPorId(m.fpg_id.Value);
                }

                decimal jrs = 0;
                if (m.mvx_valorjuros.HasValue) { jrs = m.mvx_valorjuros.Value; }

                decimal multa = 0;
                if (m.mvx_valormulta.HasValue) { multa = m.mvx_valormulta.Value; }

                decimal desc = 0;
                if (m.mvx_valordesconto.HasValue) { desc = m.mvx_valordesconto.Value; }

                if (m.mvx_tipomovimento == (int)TipoMovimentoCaixa.Entrada)
                {
                    // Each operation is tested on its own; an Entrada whose operation matches none
                    // of the three branches adds nothing.
                    if (m.mvx_operacaomovimento == (int)OperacaoMovimentoCaixa.AberturaCaixa)
                    {
                        movimentoCaixa.abertura += m.mvx_valormovimento;
                    }

                    if (m.mvx_operacaomovimento == (int)OperacaoMovimentoCaixa.TransferenciaContaEntrada)
                    {
                        movimentoCaixa.suprimento += m.mvx_valormovimento;
                    }
                    // Receivable payments and loose entries count as sales unless paid with SCRED,
                    // PPRO, PPAL or PAYPAL. Example: an 80 payment with 10 discount in cash adds
                    // 70 to venda; the same payment by PAYPAL adds nothing.
                    if (m.mvx_operacaomovimento == (int)OperacaoMovimentoCaixa.BaixaParcelaReceber || m.mvx_operacaomovimento == (int)OperacaoMovimentoCaixa.EntradaAvulsa)
                    {
                        // The null check covers BuscarPorId finding no payment method for the
                        // stored fpg_id; such a movement is left out of venda.
                        if (formaPagamento != null && formaPagamento.fpg_tipopagamento != (int)TipoPagamento.SCRED &&
                        formaPagamento.fpg_tipopagamento != (int)TipoPagamento.PPRO &&
                         formaPagamento.fpg_tipopagamento != (int)TipoPagamento.PPAL &&
                                        formaPagamento.fpg_tipopagamento != (int)TipoPagamento.PAYPAL
                            )
                        {
                            movimentoCaixa.venda += m.mvx_valormovimento + jrs + multa - desc;
                        }
                    }
                }

                // Exits are bucketed by operation; a Saida with any other operation is ignored
                // here.
                if (m.mvx_tipomovimento == (int)TipoMovimentoCaixa.Saida)
                {
                    if (m.mvx_operacaomovimento == (int)OperacaoMovimentoCaixa.TransferenciaContaSaida)
                    {
                        movimentoCaixa.sangria += m.mvx_valormovimento;
                    }

                    if (m.mvx_operacaomovimento == (int)OperacaoMovimentoCaixa.SaidaDespesa)
                    {
                        movimentoCaixa.despesa += m.mvx_valormovimento + jrs + multa - desc;
                    }
                    if (m.mvx_operacaomovimento == (int)OperacaoMovimentoCaixa.TransferenciaEntreContas)
                    {
                        movimentoCaixa.transferencia += m.mvx_valormovimento;
                    }
                    // Cancellations are totalled here even though SaldoCaixa leaves them out of
                    // the balance.
                    if (m.mvx_operacaomovimento == (int)OperacaoMovimentoCaixa.Cancelamento)
                    {
                        movimentoCaixa.cancelamento += m.mvx_valormovimento;
                    }
                }
            }
            // The DTO is serialized with Newtonsoft defaults, so the caller receives field names
            // exactly as declared on RetornaValoresCaixaPdvDTO.
            return JsonConvert.SerializeObject(movimentoCaixa);
        }

        /// <summary>
        /// Returns JSON with one row per payment method used by non-reversed movements of the open
        /// till having mvx_tipomovimento = 1, each with its adjusted total. It takes no till id and
        /// always reads the open till.
        /// </summary>
        public string RetornaFormasPagamentoCaixa()
        {

            ControleCaixaAppService controleCaixaAppService = new ControleCaixaAppService();
            var controleCaixa = controleCaixaAppService.ListaControleCaixaAberto();

            // The inner join drops movements without a payment method, and the till id is written
            // straight into the SQL text.
            string Sql = "select MovimentoCaixa.fpg_id, FormaPagamento.fpg_descricao, FormaPagamento.fpg_tipopagamento, FormaPagamento.fpg_padraosistema,\r\n" +
                           "sum((MovimentoCaixa.mvx_valormovimento + coalesce(MovimentoCaixa.mvx_valorjuros,0) + coalesce(MovimentoCaixa.mvx_valormulta,0)) - coalesce(MovimentoCaixa.mvx_valordesconto,0)) as valorMovimento\r\n" +
                           "from MovimentoCaixa\r\n" +
                           "inner join FormaPagamento on (FormaPagamento.fpg_id = MovimentoCaixa.fpg_id)\r\n" +
                           "where MovimentoCaixa.mvx_estornado = 0 and MovimentoCaixa.mvx_tipomovimento = 1 and MovimentoCaixa.ctx_id = " + controleCaixa.ToString();

            // Rows are grouped by payment method id and description and sorted by description.
            Sql += " group by MovimentoCaixa.fpg_id, FormaPagamento.fpg_descricao order by FormaPagamento.fpg_descricao asc";


            RepositorioBase<FormaPagamentoMovimentoCaixaDTO> _iMovCaixa = new RepositorioBase<FormaPagamentoMovimentoCaixaDTO>(new BancoDados());

            List<FormaPagamentoMovimentoCaixaDTO> listFormaPagamentoMovimentoCaixa = _iMovCaixa.ComandoSql(Sql).ToList();
            // With no grouped rows, a single cash row with zero value is added when
            // RetornoFormaPagamentoDinheiro finds one, so the caller usually receives at least one
            // payment method; if it returns null, an empty JSON array is returned.
            if (listFormaPagamentoMovimentoCaixa.Count() == 0)
            {
                FormaPagamentoAppService formaPagamentoAppService = new FormaPagamentoAppService();
                FormaPagamento formaPagamento = formaPagamentoAppService.RetornoFormaPagamentoDinheiro();
                if (formaPagamento != null)
                {
                    FormaPagamentoMovimentoCaixaDTO formaPagamentoMovimentoCaixaDTO = new FormaPagamentoMovimentoCaixaDTO();
                    formaPagamentoMovimentoCaixaDTO.fpg_id = formaPagamento.fpg_id;
                    formaPagamentoMovimentoCaixaDTO.fpg_descricao = formaPagamento.fpg_descricao;
                    formaPagamentoMovimentoCaixaDTO.fpg_tipopagamento = formaPagamento.fpg_tipopagamento;
                    formaPagamentoMovimentoCaixaDTO.fpg_padraosistema = formaPagamento.fpg_padraosistema;
                    formaPagamentoMovimentoCaixaDTO.valorMovimento = 0;

                    listFormaPagamentoMovimentoCaixa.Add(formaPagamentoMovimentoCaixaDTO);
                }
            }
            

            // The list, whether queried or the fallback, is serialized to a JSON array.
            return JsonConvert.SerializeObject(listFormaPagamentoMovimentoCaixa);
        }

        /// <summary>
        /// Returns, per payment method, the adjusted total of non-reversed movements of one till
        /// for a single operation, which defaults to EntradaAvulsa. Movements without a payment
        /// method are dropped by the inner join.
        /// </summary>
        public IQueryable<FormaPagamentoMovimentoCaixaDTO> RetornaFormasPagamentoMovimentoCaixa(int? idControleCaixa = null, OperacaoMovimentoCaixa operacaoMovimento = OperacaoMovimentoCaixa.EntradaAvulsa)
        {
            if (idControleCaixa == null)
            {
                ControleCaixaAppService controleCaixaAppService = new ControleCaixaAppService();
                idControleCaixa = (int)controleCaixaAppService.ListaControleCaixaAberto();
            }

            // coalesce wraps the whole sum, and each row's discount is subtracted inside it. A null
            // discount counts as zero, because the inner coalesce turns the null into zero.
            string Sql = "select MovimentoCaixa.fpg_id, FormaPagamento.fpg_descricao, coalesce(sum(MovimentoCaixa.mvx_valormovimento + coalesce(MovimentoCaixa.mvx_valorjuros,0) + coalesce(MovimentoCaixa.mvx_valormulta,0) - coalesce(MovimentoCaixa.mvx_valordesconto,0)),0) as valorMovimento, FormaPagamento.fpg_tipopagamento\r\n" +
                            "from MovimentoCaixa\r\n" +
                            "inner join FormaPagamento on (MovimentoCaixa.fpg_id = FormaPagamento.fpg_id)\r\n" +
                            "where MovimentoCaixa.ctx_id = " + idControleCaixa;
            // The operation filter uses the enum's integer value, matching how
            // mvx_operacaomovimento is stored and compared in the other methods.
            Sql += "   and MovimentoCaixa.mvx_operacaomovimento = " + ((int)operacaoMovimento).ToString();
            Sql += "   and MovimentoCaixa.mvx_estornado = 0 ";
            Sql += "   group by MovimentoCaixa.fpg_id, FormaPagamento.fpg_descricao, FormaPagamento.fpg_tipopagamento\r\n" +
                            "order by FormaPagamento.fpg_descricao asc";


            RepositorioBase<FormaPagamentoMovimentoCaixaDTO> _iMovCaixa = new RepositorioBase<FormaPagamentoMovimentoCaixaDTO>(new BancoDados());
            // The DTO rows come from ComandoSql; grouping includes fpg_tipopagamento so each row
            // carries its payment type.
            return _iMovCaixa.ComandoSql(Sql);
        }

        /// <summary>
        /// Combines per-method totals of till movements for one operation with card-instalment
        /// receipts whose posting time lies between the given opening time and the till's closing
        /// time. The card branch is limited only by that time window, not by till id.
        /// </summary>
        public IQueryable<FormaPagamentoMovimentoCaixaDTO> RetornaFormasPagamentoRecebimentoParcelas(int? idControleCaixa, OperacaoMovimentoCaixa operacaoMovimento = OperacaoMovimentoCaixa.EntradaAvulsa, DateTime? dataAberturaCaixa = null)
        {


            if (idControleCaixa == null)
            {
                ControleCaixaAppService controleCaixaAppService = new ControleCaixaAppService();
                idControleCaixa = (int)controleCaixaAppService.ListaControleCaixaAberto();
            }

            // Despite its null default, dataAberturaCaixa must be supplied: reading .Value on a
            // null DateTime? throws InvalidOperationException.
            var dataAbCaixa = dataAberturaCaixa.Value;
            // The till row is read to get its closing time, and the result is dereferenced
            // directly, so the till id must exist.
            RepositorioBase<ControleCaixa> repositorioControleCaixa = new RepositorioBase<ControleCaixa>(new BancoDados());
            // An open till has no closing time yet, so the current time is used instead.
            DateTime dataHoraFCaixa = repositorioControleCaixa.BuscarPorId(idControleCaixa).ctx_datahorafechamento ?? DateTime.Now;


            // First branch: non-reversed movements of this till for the chosen operation, grouped
            // by payment method, with null parts of the amount counted as zero.
            string Sql = "select FormaPagamento.fpg_id, FormaPagamento.fpg_descricao, \r\n" +
                             "sum(\r\n" +
						     "coalesce(MovimentoCaixa.mvx_valormovimento,0) + \r\n" +
                             "coalesce(MovimentoCaixa.mvx_valorjuros,0) + coalesce(MovimentoCaixa.mvx_valormulta,0) - \r\n" +
                             "coalesce(MovimentoCaixa.mvx_valordesconto,0)) as valorMovimento,\r\n" +
                             "FormaPagamento.fpg_tipopagamento\r\n" +
                           "from MovimentoCaixa\r\n" +
                           "inner join FormaPagamento on (MovimentoCaixa.fpg_id = FormaPagamento.fpg_id)\r\n" +
                           "where MovimentoCaixa.ctx_id = " + idControleCaixa ;

            // The operation is compared by its integer enum value.
            Sql += "  and MovimentoCaixa.mvx_operacaomovimento = " + ((int)operacaoMovimento).ToString();


            // UNION drops duplicate rows, so a payment method can appear twice with separate
            // totals, once per branch, while two identical rows would collapse into one. The card
            // branch joins instalments by either rcc_id or recebimentoCartaoId and compares
            // formatted dates as text, so both bounds must be in the same 'yyyy-MM-dd HH:mm:ss'
            // layout for the range to be correct.
            Sql += " and MovimentoCaixa.mvx_estornado = 0" +
               "    group by MovimentoCaixa.fpg_id, FormaPagamento.fpg_descricao, FormaPagamento.fpg_tipopagamento\r\n" +
                           "union\r\n" +
                           "select FormaPagamento.fpg_id,FormaPagamento.fpg_descricao," +
                            "sum(\r\n" +
                                "coalesce(RecebimentoCartaoParcela.rcp_valor,0) + \r\n" +
						        "coalesce(RecebimentoCartaoParcela.rcp_valorjuros,0) + \r\n" +
						        "coalesce(RecebimentoCartaoParcela.rcp_valormulta,0) - \r\n" +
						        "coalesce(RecebimentoCartaoParcela.rcp_valordesconto,0)) as valorMovimento, FormaPagamento.fpg_tipopagamento\r\n" +
                                "from RecebimentoCartao\r\n" +                             
                            "inner join RecebimentoCartaoParcela on(RecebimentoCartaoParcela.rcc_id = RecebimentoCartao.rcc_id or RecebimentoCartaoParcela.recebimentoCartaoId = RecebimentoCartao.Id)\r\n" +
                            "inner join Parcela on (RecebimentoCartaoParcela.prc_id = Parcela.prc_id)\r\n" +
                            "inner join FormaPagamento on (RecebimentoCartao.fpg_id = FormaPagamento.fpg_id)\r\n" +
                           "where strftime('%Y-%m-%d %H:%M:%S', RecebimentoCartao.rcc_datalancamento) between  '" + DataHelpers.RetornaDataHoraPesquisaSql(dataAbCaixa) + "' and '"+ DataHelpers.RetornaDataHoraPesquisaSql(dataHoraFCaixa) + "'" +
                      "  group by FormaPagamento.fpg_id order by FormaPagamento.fpg_descricao asc";


            // Both branches must produce the same four columns in the same order for the union to
            // map onto FormaPagamentoMovimentoCaixaDTO.
            RepositorioBase<FormaPagamentoMovimentoCaixaDTO> _iMovCaixa = new RepositorioBase<FormaPagamentoMovimentoCaixaDTO>(new BancoDados());
            return _iMovCaixa.ComandoSql(Sql);
        }

        /// <summary>
        /// Lists each non-reversed expense movement of a till with its management-account
        /// description, one row per movement, not summed. Values are raw mvx_valormovimento without
        /// interest, fine or discount, and movements without ctg_id are dropped by the inner join.
        /// </summary>
        public IQueryable<MovimentoCaixaDespesasDTO> RetornaDespesasMovimentoCaixa(int? idControleCaixa = null)
        {
            if (idControleCaixa == null)
            {
                ControleCaixaAppService controleCaixaAppService = new ControleCaixaAppService();
                idControleCaixa = (int)controleCaixaAppService.ListaControleCaixaAberto();
            }

            string Sql = "select MovimentoCaixa.ctg_id, ContaGerencial.ctg_descricao, MovimentoCaixa.mvx_valormovimento\r\n" +
                            "from MovimentoCaixa\r\n" +
                            "inner join ContaGerencial on (MovimentoCaixa.ctg_id = ContaGerencial.ctg_id)\r\n" +
                            "where MovimentoCaixa.ctx_id = " + idControleCaixa;
            Sql += "   and MovimentoCaixa.mvx_operacaomovimento = " + ((int)MelbeTro.Data.Local.Enum.OperacaoMovimentoCaixa.SaidaDespesa).ToString();
            Sql += "   and MovimentoCaixa.mvx_estornado = 0 ";
            Sql += "   order by MovimentoCaixa.ctg_id, ContaGerencial.ctg_descricao";


            RepositorioBase<MovimentoCaixaDespesasDTO> _iMovCaixa = new RepositorioBase<MovimentoCaixaDespesasDTO>(new BancoDados());
            return _iMovCaixa.ComandoSql(Sql);
        }

        /// <summary>
        /// Lists each non-reversed transfer-between-accounts movement of a till with its
        /// destination account, aliased as ctc_id, one row per movement. Movements whose
        /// destination account is missing from ContaCorrente are dropped by the inner join.
        /// </summary>
        public IQueryable<MovimentoCaixaTransferenciaDTO> RetornaTransferenciasMovimentoCaixa(int? idControleCaixa = null)
        {
            if (idControleCaixa == null)
            {
                ControleCaixaAppService controleCaixaAppService = new ControleCaixaAppService();
                idControleCaixa = (int)controleCaixaAppService.ListaControleCaixaAberto();
            }

            string Sql = "select MovimentoCaixa.ctc_iddestinotransferencia as ctc_id, ContaCorrente.ctc_descricao, MovimentoCaixa.mvx_valormovimento\r\n" +
                            "from MovimentoCaixa\r\n" +
                            "inner join ContaCorrente on (MovimentoCaixa.ctc_iddestinotransferencia = ContaCorrente.ctc_id)\r\n" +
                            "where MovimentoCaixa.ctx_id = " + idControleCaixa;
            Sql += "   and MovimentoCaixa.mvx_operacaomovimento = " + ((int)MelbeTro.Data.Local.Enum.OperacaoMovimentoCaixa.TransferenciaEntreContas).ToString();
            Sql += "   and MovimentoCaixa.mvx_estornado = 0 ";
            Sql += "   order by MovimentoCaixa.ctc_iddestinotransferencia, ContaCorrente.ctc_descricao";


            RepositorioBase<MovimentoCaixaTransferenciaDTO> _iMovCaixa = new RepositorioBase<MovimentoCaixaTransferenciaDTO>(new BancoDados());
            return _iMovCaixa.ComandoSql(Sql);
        }

        /// <summary>
        /// Builds the closing summary for a till from fiscal notes emitted between its opening time
        /// and its closing time, or now while it is still open. The summary covers note counts,
        /// first and last note numbers, returns, cancellations, net sales, item discounts and
        /// surcharges, and a derived gross sales figure.
        /// </summary>
        public TotalizadoresFechamentoCaixaDTO RetornaTotalizadoresFechamentoCaixa(int? idControleCaixa = null)
        {
 
            // This repository maps the single summary row onto TotalizadoresFechamentoCaixaDTO.
            RepositorioBase<TotalizadoresFechamentoCaixaDTO> iNf = new RepositorioBase<TotalizadoresFechamentoCaixaDTO>(new BancoDados());
            ControleCaixaAppService controleCaixaAppService = new ControleCaixaAppService();

            if (idControleCaixa == null)
            {
                idControleCaixa = (int)controleCaixaAppService.ListaControleCaixaAberto();
            }


            // RetornaControleCaixa may return null; the next lines then use the current time for
            // both bounds, narrowing the window to the present moment.
            ControleCaixa controleCaixa = controleCaixaAppService.RetornaControleCaixa(idControleCaixa.Value);
            DateTime dataHoraAtual = DateTime.Now;

            // Bounds are formatted by DataHelpers to match the strftime text the SQL compares
            // against.
            string dataHoraInicialCaixa = controleCaixa != null ? DataHelpers.RetornaDataHoraPesquisaSql(controleCaixa.ctx_datahoraabertura) : DataHelpers.RetornaDataHoraPesquisaSql(dataHoraAtual);
            // When the till exists but is still open, the current time stands in for its closing time.
            string dataHoraFinalCaixa = controleCaixa == null ? DataHelpers.RetornaDataHoraPesquisaSql(dataHoraAtual) : DataHelpers.RetornaDataHoraPesquisaSql(controleCaixa.ctx_datahorafechamento ?? dataHoraAtual);

            // Each subquery filters notes by the same window: status 1, operation 0 and purpose 4
            // give returns; status 2 gives cancellations; status 1 with operation 1 gives net
            // sales. Because the outer select aggregates over the items without GROUP BY, it
            // yields exactly one row even when no items fall in the window.
            string Sql = string.Format(
                @"select 
                                (select count(NotaFiscal.ntf_numero)
                                from NotaFiscal 
                                where strftime('%Y-%m-%d %H:%M:%S', NotaFiscal.ntf_dataemissao) between '{0}' and '{1}') as qtdeVendas,
                        (select NotaFiscal.ntf_numero 
	                    from NotaFiscal
	                    where strftime('%Y-%m-%d %H:%M:%S', NotaFiscal.ntf_dataemissao) between '{0}' and '{1}'
	                    order by NotaFiscal.ntf_dataemissao  limit 1) as numeroPrimeiraNfce,
                                (select NotaFiscal.ntf_numero 
	                            from NotaFiscal
	                            where strftime('%Y-%m-%d %H:%M:%S', NotaFiscal.ntf_dataemissao) between '{0}' and '{1}'
                                order by NotaFiscal.ntf_dataemissao desc limit 1) as numeroUltimaNfce,
                        (select coalesce(sum(NotaFiscal.ntf_valortotal),0)
	                    from NotaFiscal
                        where NotaFiscal.ntf_status = 1 and NotaFiscal.ntf_tipooperacao = 0 and NotaFiscal.ntf_finalidade = 4 and strftime('%Y-%m-%d %H:%M:%S', NotaFiscal.ntf_dataemissao) between '{0}' and '{1}') as valorVendaDevolvida,
                            (select coalesce(sum(NotaFiscal.ntf_valortotal),0)
                            from NotaFiscal
                            where NotaFiscal.ntf_status = 2 and strftime('%Y-%m-%d %H:%M:%S', NotaFiscal.ntf_dataemissao) between '{0}' and '{1}') as valorCancelamentos,
                        (select coalesce(sum(NotaFiscal.ntf_valortotal),0)
	                    from NotaFiscal
                        where NotaFiscal.ntf_status = 1 and NotaFiscal.ntf_tipooperacao = 1 and strftime('%Y-%m-%d %H:%M:%S', NotaFiscal.ntf_dataemissao) between '{0}' and '{1}') as valorVendaLiquida,                            
                        coalesce(sum(NotaFiscalItem.nfi_valordesconto),0) as valorDescontos,
                        coalesce(sum((NotaFiscalItem.nfi_valorfrete+ NotaFiscalItem.nfi_valoroutros + NotaFiscalItem.nfi_valorseguro)),0) as valorAcrescimos
	                    from NotaFiscalItem
	                    inner join NotaFiscal on (NotaFiscalItem.notaFiscalId = NotaFiscal.Id)
                        where  strftime('%Y-%m-%d %H:%M:%S', NotaFiscal.ntf_dataemissao) between '{0}' and '{1}'", dataHoraInicialCaixa, dataHoraFinalCaixa);

            // First() relies on that single aggregate row, and coalesce keeps the sums at zero
            // rather than null on an empty window.
            TotalizadoresFechamentoCaixaDTO totalizadorFechamentoCaixa = iNf.ComandoSql(Sql).First();
            
            // Gross sales add discounts and cancellations back to net sales, while returns are not
            // part of it. Example: net 900, discounts 50, cancellations 100 give a gross of 1050.
            totalizadorFechamentoCaixa.valorVendaBruta = totalizadorFechamentoCaixa.valorVendaLiquida + totalizadorFechamentoCaixa.valorDescontos + totalizadorFechamentoCaixa.valorCancelamentos;

            return totalizadorFechamentoCaixa;
        }

        /// <summary>
        /// Returns JSON listing every movement of the open till, reversed ones included, with
        /// payment method, condition, note number, instalment, document number and account, ordered
        /// by time and then operation.
        /// </summary>
        public string ResumoMovimentacaoCaixa()
        {

            ControleCaixaAppService controleCaixaAppService = new ControleCaixaAppService();
            // Only the open till is read; there is no parameter for another till.
            var controleCaixa = controleCaixaAppService.ListaControleCaixaAberto();

            RepositorioBase<ResumoMovimentacaoCaixaDTO> _iMovCaixa = new RepositorioBase<ResumoMovimentacaoCaixaDTO>(new BancoDados());

            // LEFT JOINs keep movements that lack a payment method, note, instalment or account,
            // with those columns left null. The text after -- is an SQL comment, so the till id is
            // the only row filter.
            string Sql = String.Format (" SELECT MovimentoCaixa.mvx_tipomovimento, MovimentoCaixa.mvx_operacaomovimento, MovimentoCaixa.mvx_datahoramovimento,\r\n" +
                            "MovimentoCaixa.fpg_id, FormaPagamento.fpg_descricao,\r\n" +
                            "MovimentoCaixa.cpg_id, CondicaoPagamento.cpg_descricao,\r\n" +
                            "MovimentoCaixa.mvx_valorjuros, MovimentoCaixa.mvx_valormulta, MovimentoCaixa.mvx_valordesconto, MovimentoCaixa.mvx_valormovimento,\r\n" +
                            "NotaFiscal.ntf_numero,\r\n" +
                            "Parcela.prc_numeroparcela, ContaPagarReceber.cpr_numerodocumento,\r\n" +
                            "MovimentoCaixa.ctg_id, ContaGerencial.ctg_descricao, MovimentoCaixa.mvx_observacao\r\n" +
                            "FROM MovimentoCaixa\r\n" +
                            "LEFT JOIN FormaPagamento on (MovimentoCaixa.fpg_id = FormaPagamento.fpg_id)\r\n" +
                            "LEFT JOIN CondicaoPagamento on (MovimentoCaixa.cpg_id = CondicaoPagamento.cpg_id)\r\n" +
                            "LEFT JOIN NotaFiscal on (MovimentoCaixa.notaFiscalId = NotaFiscal.Id)\r\n" +
                            "LEFT JOIN Parcela on (MovimentoCaixa.parcelaId = Parcela.Id)\r\n" +
                            "LEFT JOIN ContaPagarReceber on (Parcela.ContaPagarReceberId = ContaPagarReceber.Id)\r\n" +
                            "LEFT JOIN ContaGerencial ON (MovimentoCaixa.ctg_id = ContaGerencial.ctg_id)\r\n" +
                            "WHERE MovimentoCaixa.ctx_id = {0} -- and (FormaPagamento.fpg_tipopagamento is null or FormaPagamento.fpg_tipopagamento = 1 or FormaPagamento.fpg_tipopagamento = 2)\r\n" +
                            "ORDER BY MovimentoCaixa.mvx_datahoramovimento, MovimentoCaixa.mvx_operacaomovimento",controleCaixa);

            // The query result is enumerated while Newtonsoft serializes it, so the SQL runs
            // during this call.
            return JsonConvert.SerializeObject(_iMovCaixa.ComandoSql(Sql));
        }

    }
}
