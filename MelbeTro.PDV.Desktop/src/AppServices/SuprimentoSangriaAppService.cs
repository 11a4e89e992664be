/*
 * Records manual cash-in (Suprimento) and cash-out (Sangria) movements on the point-of-sale
 * register, prints a non-fiscal receipt for each, and queues a matching current-account entry for
 * the server. Both public operations follow the same sequence. They resolve the management
 * account, parse the amount, and insert a MovimentoCaixa for the logged-in operator and the open
 * cash control. They then print the receipt, store the serialized account entry as a pending sync
 * record and send it right away. The two differ only in movement type, default account parameter,
 * the mcc_entradasaida value and the default text. Receipt layout lives in
 * ImprimirSuprimentoSangria, which both call after the insert.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Enum;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.DTO.API;
using Pdv = MelbeTro.Data.Local.Entidades.Pdv;
using ParametrosEmpresa = MelbeTro.Data.Local.Entidades.ParametrosEmpresa;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.Enums;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class SuprimentoSangriaAppService
    {
        /// <summary>
        /// One MovimentoCaixa repository per service instance, shared by Suprimento and Sangria.
        /// </summary>
        private RepositorioBase<MovimentoCaixa> _repositorio = new RepositorioBase<MovimentoCaixa>(new BancoDados());

        /// <summary>
        /// Returns true only when every step through the sync send completes. Any exception yields
        /// false, even after earlier steps have run. For example, if printing throws, the movement
        /// row stays inserted but no sync record is created.
        /// </summary>
        public
                bool Suprimento(string valorSuprimento, string idContaGerencial, string observacao)
        {
            try
            {
                ParametrosEmpresaAppService parametrosEmpresaAppService = new ParametrosEmpresaAppService();

                ParametrosEmpresa paramentrosEmpresa = parametrosEmpresaAppService.RetornaDadosParametrosEmpresa();

                long? codigoContaGerencial = null;

                // An explicit id wins unless it is empty or "0": "15" gives 15, while "0" falls
                // back to par_contagerencialsuprimentopdv. With no company parameters, the account
                // stays null.
                if (!string.IsNullOrEmpty(idContaGerencial) && idContaGerencial != "0")
                    codigoContaGerencial = Convert.ToInt64(idContaGerencial);
                else if (paramentrosEmpresa != null)
                    codigoContaGerencial = paramentrosEmpresa.par_contagerencialsuprimentopdv == null ? null : (long?)paramentrosEmpresa.par_contagerencialsuprimentopdv;

                // Convert.ToDecimal uses the current culture. "10.50" becomes "10,50", which
                // parses as 10.50 only where the comma is the decimal separator.
                valorSuprimento = valorSuprimento.Replace(".", ",");
                decimal valorFormatado = Convert.ToDecimal(valorSuprimento);

                long codigoOperador = Program.DadosLogin.codigo;
                // The movement is tied to whichever cash-control session is currently open.
                long idControleCaixaAberto = new ControleCaixaAppService().ListaControleCaixaAberto();

                MovimentoCaixa movimentoCaixa = new MovimentoCaixa(codigoOperador, idControleCaixaAberto, TipoMovimentoCaixa.SUPRIMENTO, OperacaoMovimentoCaixa.LANCAMENTOMANUAL, valorFormatado, 0, 0, DateTime.Now, 0, 0, 0, 0, false, null, null, null, null, observacao, codigoContaGerencial, null, null, null);

                // The sync record below reads movimentoCaixa.Id.Value, so it relies on the id
                // being available after this insert.
                _repositorio.Incluir(movimentoCaixa);

                // Printing happens after the insert, so the balance printed on the receipt is read
                // once this movement exists.
                ImprimirSuprimentoSangria(movimentoCaixa);

                // This entry is not saved in a local table itself; it only travels as the JSON
                // payload of the pending sync record.
                MovimentoContaCorrente movimentoContaCorrente = new MovimentoContaCorrente();
                movimentoContaCorrente.mcc_datahora = DateTime.Now;
                // Suprimento sets 2 here, where Sangria sets 1.
                movimentoContaCorrente.mcc_entradasaida = 2;
                Pdv pdv = new PdvAppService().RetornaDadosPdv();
                // The current account comes from the register's own PDV record.
                movimentoContaCorrente.ctc_id = pdv.ctc_id;
                movimentoContaCorrente.ctg_id = codigoContaGerencial;
                movimentoContaCorrente.pes_id = null;
                movimentoContaCorrente.mcc_valor = valorFormatado;
                // The operator's observation is used when present; otherwise, for register 3 the
                // text is "Suprimento do Caixa nº: 3".
                movimentoContaCorrente.mcc_complemento = !string.IsNullOrEmpty(observacao) ? observacao : "Suprimento do Caixa nº: " + pdv.NroCaixa;
                movimentoContaCorrente.mcc_numerodocumento = string.Empty;

                SincronizaDadosAppService syncDadosAppService = new SincronizaDadosAppService();
                string parametrosJson = JsonConvert.SerializeObject(movimentoContaCorrente);

                // The record names the API endpoint, the HTTP verb and the payload, and points
                // back to the local MovimentoCaixa by its id.
                SincronizacaoDadosPendentes sincronizacaoDados = new SincronizacaoDadosPendentes("MovimentoContaCorrente/IncluirLancamentoCaixa", "POST", parametrosJson, nameof(MovimentoCaixa), movimentoCaixa.Id.Value, "mcc_id");

                // Incluir must run first because Enviar is given the stored record's Id.
                syncDadosAppService.Incluir(sincronizacaoDados);
                syncDadosAppService.Enviar(sincronizacaoDados.Id);

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Same flow as Suprimento, except for the SANGRIA type, the par_contagerencialsangriapdv
        /// default, mcc_entradasaida 1 and the "Sangria" default text.
        /// </summary>
        public
        bool Sangria(string valorSangria, string idContaGerencial, string observacao)
        {
            try
            {
                ParametrosEmpresaAppService parametrosEmpresaAppService = new ParametrosEmpresaAppService();

                ParametrosEmpresa paramentrosEmpresa = parametrosEmpresaAppService.RetornaDadosParametrosEmpresa();

                long? codigoContaGerencial = null;

                // Without an explicit account this falls back to par_contagerencialsangriapdv,
                // the company's default cash-out account.
                if (!string.IsNullOrEmpty(idContaGerencial) && idContaGerencial != "0")
                    codigoContaGerencial = Convert.ToInt64(idContaGerencial);
                else if (paramentrosEmpresa != null)
                    codigoContaGerencial = paramentrosEmpresa.par_contagerencialsangriapdv == null ? null : (long?)paramentrosEmpresa.par_contagerencialsangriapdv;

                // Same culture-dependent parsing as in Suprimento: the dot is turned into a comma
                // before conversion.
                valorSangria = valorSangria.Replace(".", ",");
                decimal valorFormatado = Convert.ToDecimal(valorSangria);

                long codigoOperador = Program.DadosLogin.codigo;
                long idControleCaixaAberto = new ControleCaixaAppService().ListaControleCaixaAberto();

                // Only the movement type differs from the Suprimento constructor call.
                MovimentoCaixa movimentoCaixa = new MovimentoCaixa(codigoOperador, idControleCaixaAberto, TipoMovimentoCaixa.SANGRIA, OperacaoMovimentoCaixa.LANCAMENTOMANUAL, valorFormatado, 0, 0, DateTime.Now, 0, 0, 0, 0, false, null, null, null, null, observacao, codigoContaGerencial, null, null, null);

                _repositorio.Incluir(movimentoCaixa);

                ImprimirSuprimentoSangria(movimentoCaixa);


                MovimentoContaCorrente movimentoContaCorrente = new MovimentoContaCorrente();
                movimentoContaCorrente.mcc_datahora = DateTime.Now;
                // 1 here, where Suprimento uses 2.
                movimentoContaCorrente.mcc_entradasaida = 1;
                Pdv pdv = new PdvAppService().RetornaDadosPdv();
                movimentoContaCorrente.ctc_id = pdv.ctc_id;
                movimentoContaCorrente.ctg_id = codigoContaGerencial;
                movimentoContaCorrente.pes_id = null;
                movimentoContaCorrente.mcc_valor = valorFormatado;
                // With no observation, register 3 gives "Sangria do Caixa nº: 3".
                movimentoContaCorrente.mcc_complemento = !string.IsNullOrEmpty(observacao) ? observacao : "Sangria do Caixa nº: " + pdv.NroCaixa;
                movimentoContaCorrente.mcc_numerodocumento = string.Empty;

                SincronizaDadosAppService syncDadosAppService = new SincronizaDadosAppService();
                string parametrosJson = JsonConvert.SerializeObject(movimentoContaCorrente);

                // Same endpoint and linkage as Suprimento; only the payload differs.
                SincronizacaoDadosPendentes sincronizacaoDados = new SincronizacaoDadosPendentes("MovimentoContaCorrente/IncluirLancamentoCaixa", "POST", parametrosJson, nameof(MovimentoCaixa), movimentoCaixa.Id.Value, "mcc_id");
                syncDadosAppService.Incluir(sincronizacaoDados);
                syncDadosAppService.Enviar(sincronizacaoDados.Id);

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the receipt as a list of spooler lines: a header with company and location data,
        /// a "COMPROVANTE NÃO-FISCAL" title, then label/value pairs. Labels use
        /// DisplayFormatControl with the extra false argument, and values use DirectionRightToLeft.
        /// </summary>
        public void ImprimirSuprimentoSangria(MovimentoCaixa movimentoCaixa)
        {
            RepositorioBase<Pdv> repPdv = new RepositorioBase<Pdv>(new BancoDados());
            RepositorioBase<LocaisEmpresa> repLocalPedido = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            RepositorioBase<Empresa> repEmpresa = new RepositorioBase<Empresa>(new BancoDados());

            // The first PDV row from ListarTodos is used; First throws if the table is empty, and
            // the exception surfaces through the caller's catch as false.
            Pdv pdv = repPdv.ListarTodos().First();
            // The location supplies the CNPJ and the address lines, and the company supplies the
            // legal name, both looked up through the PDV's ids.
            LocaisEmpresa localPedido = repLocalPedido.BuscarPorId(pdv.loc_id);
            Empresa empresa = repEmpresa.BuscarPorId(pdv.emp_id);

            CNPJ cnpj = new CNPJ(localPedido.loc_cnpj);

            List<LinhaImpressaoSpooler> linhasParaImprimir = new List<LinhaImpressaoSpooler>();

            linhasParaImprimir.Add(new LinhaImpressaoSpooler(empresa.emp_razaosocial));
            linhasParaImprimir.Add(new LinhaImpressaoSpooler("CNPJ: " + cnpj.RetornaCnpjFormatado()));
            linhasParaImprimir.Add(new LinhaImpressaoSpooler("Rua: " + localPedido.loc_logradouro + ", Numero: " + localPedido.loc_numeroestabelecimento + ", " + localPedido.loc_complemento));
            linhasParaImprimir.Add(new LinhaImpressaoSpooler(" Bairro: " + localPedido.loc_bairro + " Cidade: " + localPedido.loc_cidade + " - " + localPedido.loc_uf));
            linhasParaImprimir.Add(new LinhaImpressaoSpooler(" Fone: " + localPedido.loc_telefone));
            linhasParaImprimir.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.HTML));

            linhasParaImprimir.Add(new LinhaImpressaoSpooler());

            linhasParaImprimir.Add(new LinhaImpressaoSpooler("COMPROVANTE NÃO-FISCAL"));

            // The stored int type is compared with each enum value. Only SUPRIMENTO or SANGRIA
            // gets a label line; the amount line follows either way.
            if (movimentoCaixa.mvx_tipomovimento == Convert.ToInt32(TipoMovimentoCaixa.SUPRIMENTO))
                linhasParaImprimir.Add(new LinhaImpressaoSpooler("SUPRIMENTO R$:", null, System.Drawing.StringFormatFlags.DisplayFormatControl, null, false));

            if (movimentoCaixa.mvx_tipomovimento == Convert.ToInt32(TipoMovimentoCaixa.SANGRIA))
                linhasParaImprimir.Add(new LinhaImpressaoSpooler("SANGRIA R$:", null, System.Drawing.StringFormatFlags.DisplayFormatControl, null, false));

            // The movement amount is formatted with 2 decimal places.
            linhasParaImprimir.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(movimentoCaixa.mvx_valormovimento, 2), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));

            linhasParaImprimir.Add(new LinhaImpressaoSpooler("Saldo Caixa R$:", null, System.Drawing.StringFormatFlags.DisplayFormatControl, null, false));
            MovimentoCaixaAppService mov = new MovimentoCaixaAppService();
            // The balance is read at print time with a null argument, after this movement has been
            // inserted.
            linhasParaImprimir.Add(new LinhaImpressaoSpooler(ValorHelper.RetornarFormatado(mov.SaldoCaixa(null), 2), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));
            linhasParaImprimir.Add(new LinhaImpressaoSpooler(TipoConteudoImpressaoSpooler.HTML));
            linhasParaImprimir.Add(new LinhaImpressaoSpooler("Data/Hora:", null, System.Drawing.StringFormatFlags.DisplayFormatControl, null, false));

            // The date and time come from the movement itself, not the print time, formatted by
            // RetornaDataHoraInvertida.
            linhasParaImprimir.Add(new LinhaImpressaoSpooler(DataHelpers.RetornaDataHoraInvertida(movimentoCaixa.mvx_datahoramovimento), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));
            linhasParaImprimir.Add(new LinhaImpressaoSpooler("Caixa Nº:", null, System.Drawing.StringFormatFlags.DisplayFormatControl, null, false));
            linhasParaImprimir.Add(new LinhaImpressaoSpooler(pdv.NroCaixa.ToString(), null, System.Drawing.StringFormatFlags.DirectionRightToLeft));
            linhasParaImprimir.Add(new LinhaImpressaoSpooler("Operador do Caixa:", null, System.Drawing.StringFormatFlags.DisplayFormatControl, null, false));
            // The operator name comes from the current login, the same session whose code was
            // stored on the movement.
            linhasParaImprimir.Add(new LinhaImpressaoSpooler(Program.DadosLogin.nome, null, System.Drawing.StringFormatFlags.DirectionRightToLeft));
            linhasParaImprimir.Add(new LinhaImpressaoSpooler());

            // The completed line list is handed to the non-fiscal spooler in a single call.
            ImpressaoNaoFiscalSpooler impressaoNaoFiscal = new ImpressaoNaoFiscalSpooler();
            impressaoNaoFiscal.Imprimir(linhasParaImprimir);
        }

    }
}
