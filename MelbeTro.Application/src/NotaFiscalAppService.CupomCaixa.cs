/*
 * Reports on issued fiscal notes: the time elapsed since one was issued with a cancellation flag,
 * a location's average ticket over a date range as JSON, and one cash-register session's notes
 * with their payment forms. The SQL queries fill their {0}, {1}, {2} placeholders in order from a
 * parameter list, so the list must be built in that order. The first two methods open a new
 * context, while the session and lookup methods share _contexto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;
using Newtonsoft.Json;
using MelbeTro.Helpers;
using MelbeTro.Domain.Entities;
using System.Net.Sockets;
using System.Dynamic;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Application
{
    public partial class NotaFiscalAppService: EntidadeDownloadAppService, INotaFiscalAppService
    {
        /// <summary>
        /// Returns an ExpandoObject read dynamically, so renaming dias, horas, minutos or
        /// terminouPrazoCancelamento only fails at runtime in code that reads them.
        /// </summary>
        public dynamic VerificarTempoEmissaoCupom(long codigoNotaFiscal)
        {
            var notaFiscal = new NotaFiscalRepository(new MelbeTroContext()).BuscarPorId(codigoNotaFiscal);
            var tempoEmissao = DateTime.Now - notaFiscal.ntf_dataemissao;
            dynamic AgingTime = new ExpandoObject();
            // dias holds the day count already multiplied by 24, not the raw number of days.
            AgingTime.dias = (tempoEmissao.Days * 24);
            AgingTime.horas = tempoEmissao.Hours;
            AgingTime.minutos = tempoEmissao.Minutes;
            // For 0 days, 0 hours and 31 minutes the sum is 31, so the flag is true; at 25 minutes
            // it is false.
            AgingTime.terminouPrazoCancelamento = (AgingTime.minutos + (AgingTime.horas * 60) + ((AgingTime.dias * 24) * 60)) > 30 ? true : false;
            return AgingTime;
        }

        public string RetornaTicketMedio(long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            List<Object> parametros = new List<Object>();

            parametros.Add(codigoLocal);
            string script;

            // Without a start date the bound is the default DateTime after ToLocalTime, far in the
            // past; without an end date it is now.
            parametros.Add(dataInicial ?? new DateTime().ToLocalTime());
            parametros.Add(dataFinal ?? DateTime.Now);

            var retorno = new RepositoryBase<TicketMedioDTO>(new MelbeTroContext());
            script = @" select coalesce(sum(F_ValorTotalNota (NotaFiscal.ntf_id)),0) as valorTotal, count(NotaFiscal.ntf_id) as numeroTransacoes
                            from NotaFiscal
                            where NotaFiscal.ntf_tipooperacao = 1 and NotaFiscal.ntf_tiponota = 0 and NotaFiscal.ntf_status = 1 and NotaFiscal.ntf_finalidade = 1
                            and cast(NotaFiscal.ntf_dataemissao as date) between {1} and {2} and NotaFiscal.loc_id = {0}";
            // An aggregate without GROUP BY yields one row, so First() has a row, and coalesce
            // turns an empty sum into 0.
            var retornoDTO = retorno.ComandoSql(script, parametros).First();
            // A total of 300 over 4 transactions gives 75; a zero total, including when nothing
            // matches, yields 0 instead of dividing.
            retornoDTO.ticketMedio = (retornoDTO.valorTotal == 0) ? 0 : retornoDTO.valorTotal / retornoDTO.numeroTransacoes;

            return JsonConvert.SerializeObject(retornoDTO);
        }

        public List<NotaFiscalResumidoDTO> RetornaNotasPorCaixa(long localId, long controleCaixaId, string status = null)
        {
            List<Object> parametros = new List<Object>();

            parametros.Add(localId);

            var repositoryControle = new ControleCaixaRepository(_contexto);
            var controleCaixa = repositoryControle.BuscarPorId(controleCaixaId);

            // The window runs from the session's opening to its closing, or to now while it is
            // still open.
            var dataBusca = controleCaixa.ctx_datahorafechamento.HasValue ? controleCaixa.ctx_datahorafechamento.Value : DateTime.Now;

            parametros.Add(controleCaixa.ctx_datahoraabertura);
            parametros.Add(dataBusca.ToLocalTime());

            var retorno = new RepositoryBase<NotaFiscalResumidoDTO>(_contexto);
            var retornoFormaPgto = new RepositoryBase<NotaFiscalFormaPagamentoDTO>(_contexto);

            string script = @"select NotaFiscal.ntf_id, NotaFiscal.ntf_numero, NotaFiscal.ntf_dataemissao, f_valortotalnota(NotaFiscal.ntf_id) as ntf_valortotal
                                          from NotaFiscal
                                          where NotaFiscal.loc_id = {0}
                                          and NotaFiscal.ntf_dataemissao between {1} and {2}";

            // Empty pieces of the comma-separated status are skipped; each other piece goes
            // through TextoHelper.RetornaNumeros and the trailing comma is cut, so results "1" and
            // "2" give "in(1,2)".
            if (!String.IsNullOrEmpty(status))
            {
                string lStatus = null;
                foreach (string s in status.Split(','))
                {
                    if (!String.IsNullOrEmpty(s))
                    {
                        lStatus += TextoHelper.RetornaNumeros(s) + ",";
                    }
                }
               
                script += " and NotaFiscal.ntf_status in(" + lStatus.Substring(0, lStatus.Length - 1) + ")";
            }



            var notaFiscalListDTO = retorno.ComandoSql(script, parametros).ToList();

            foreach (var notaFiscalDTO in notaFiscalListDTO)
            {

                // One extra query per note; the left join keeps payment rows that have no payment
                // condition.
                script = @"select notafiscalformapgto.fpg_id,formapagamento.fpg_descricao, notafiscalformapgto.nfp_valor, condicaopagamento.cpg_id, condicaopagamento.cpg_descricao 
                                          from notafiscalformapgto
                                          inner join formapagamento on(notafiscalformapgto.fpg_id = formapagamento.fpg_id)
                                          left join condicaopagamento on(condicaopagamento.cpg_id = notafiscalformapgto.cpg_id)
                                          where ntf_id =" + notaFiscalDTO.ntf_id;

                notaFiscalDTO.formaPgto = retornoFormaPgto.ComandoSql(script).ToList();

            }
            return notaFiscalListDTO;

        }

        public NotaFiscal GetNotaFiscal(long localId, long notaId)
        {
            // Matching on both location and id means a note from another location is not returned.
            return new RepositoryBase<NotaFiscal>(_contexto).Buscar(n => n.loc_id == localId && n.ntf_id == notaId);
        }

    }
}
