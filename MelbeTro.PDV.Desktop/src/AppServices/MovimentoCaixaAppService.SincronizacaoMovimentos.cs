/*
 * Pulls the current-account movements recorded remotely for this PDV's account since the open cash
 * register was opened, and mirrors them into local cash-register movements. Each remote movement
 * is matched to a local one in the same register by its mcc_id, or else to a local movement for
 * the same invoice that has no mcc_id yet, which then gets linked. Remote movements with no match
 * are inserted. Reversal flags are copied across, and each movement that turns from not reversed
 * to reversed is collected so that a second pass can insert or update the remote movements that
 * reverse it.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Enum;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Web.UI.WebControls;
using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class MovimentoCaixaAppService
    {
        #region Métodos
        /// <summary>
        /// Returns true when the request was made and the results were processed without an
        /// exception, even if the API answered with a status other than OK and nothing was
        /// synchronized. Returns false when offline, when the API connection flag is off, or when
        /// processing throws.
        /// </summary>
        public bool AtualizarMovimentoCaixa()
        {
            // Both the connectivity check and Program.connectionApi must hold. Otherwise nothing
            // is read or written.
            if (Internet.Conectado() && Program.connectionApi)
            {
                var pdvAppService = new PdvAppService();
                var pdv = pdvAppService.RetornaDadosPdv();
                var controleCaixaAppService = new ControleCaixaAppService();
                var controleCaixa = controleCaixaAppService.RetornaDadosCaixaAberto();
                // The open register's opening time becomes the start date of the query, so only
                // remote movements from this session onward are fetched. The register's Id, usu_id
                // and opening time are used below, so an open register is expected to exist.
                var dataInicial = MelbeTro.Helpers.DataHelpers.RetornaDataHoraPesquisaSql(controleCaixa.ctx_datahoraabertura);
                var http = new Http();
                // The PDV's ctc_id selects the current account. These lookups and the request sit
                // outside the try, so an exception thrown here reaches the caller instead of
                // producing false.
                var movimentosContasCorrentesMobile = http.Get($"{Program.ApiMelbeTro}movimentocontacorrente/ListarMovimentoContaCorrente?codigoContaCorrente={pdv.ctc_id}&dataInicial={ dataInicial}", true);
                try
                {
                    // Any other status code skips all synchronization, but the method still
                    // returns true.
                    if (movimentosContasCorrentesMobile.Item1 == HttpStatusCode.OK)
                    {
                        // Items are deserialized as dynamic, so each field read below is converted
                        // implicitly to the declared local type. The field names must match the
                        // API's JSON.
                        var objMovimentosContasCorrentesMobile = JsonConvert.DeserializeObject<List<dynamic>>(movimentosContasCorrentesMobile.Item2);
                        // Collects the mcc_id of each local movement that this run turned from not
                        // reversed to reversed. The second pass uses it to bring in the matching
                        // reversal movements.
                        var lstMovimentosContasCorresntesEstornar = new List<long>();
                        var repoMovimentoCaixa = new RepositorioBase<MovimentoCaixa>(new BancoDados());
                        var repoNotaFiscal = new RepositorioBase<NotaFiscal>(new BancoDados());
                        foreach (var movimentoContaCorrenteMobile in objMovimentosContasCorrentesMobile)
                        {
                            long? codigoMovimentoContaCorrente = movimentoContaCorrenteMobile["mcc_id"];
                            long? codigoNotaFiscal = movimentoContaCorrenteMobile["ntf_id"];
                            // Matching is restricted to the open register, so a movement with the
                            // same mcc_id in an earlier register is not reused here.
                            var movimentoCaixa = repoMovimentoCaixa.Buscar(m => m.ctx_id == controleCaixa.Id && m.mcc_id == codigoMovimentoContaCorrente);
                            if(movimentoCaixa == null)
                            {
                                var incluirMovimentoCaixa = true;
                                // A movement without an invoice can only be matched by mcc_id, so
                                // it always falls through to insertion.
                                if (codigoNotaFiscal != null)
                                {
                                    var _notaFiscal = repoNotaFiscal.Buscar(n => n.ntf_id == codigoNotaFiscal);
                                    if (_notaFiscal != null)
                                    {
                                        // Looks for a local movement created for the same invoice
                                        // that was never linked to a remote movement (mcc_id is
                                        // null). The movement is adopted instead of duplicated.
                                        movimentoCaixa = repoMovimentoCaixa.Buscar(m => m.ctx_id == controleCaixa.Id && m.notaFiscalId == _notaFiscal.Id && m.mcc_id == null);
                                        if (movimentoCaixa != null)
                                        {
                                            var _estornado = movimentoCaixa.mvx_estornado;
                                            // The remote reversal flag overwrites the local one,
                                            // and the remote id is stored. Later runs then match
                                            // it directly by mcc_id.
                                            movimentoCaixa.mvx_estornado = movimentoContaCorrenteMobile["mcc_estornado"];
                                            movimentoCaixa.mcc_id = codigoMovimentoContaCorrente;
                                            repoMovimentoCaixa.Editar(movimentoCaixa);
                                            // Only a change from false to true is queued. A
                                            // movement that was already reversed locally is not
                                            // processed again.
                                            if (movimentoCaixa.mvx_estornado && !_estornado)
                                                lstMovimentosContasCorresntesEstornar.Add(codigoMovimentoContaCorrente.Value);
                                            incluirMovimentoCaixa = false;
                                        }
                                    }
                                }
                                // Reached when there is no invoice, the invoice is not stored
                                // locally, or no unlinked movement exists for it.
                                if (incluirMovimentoCaixa)
                                {
                                    decimal valor = movimentoContaCorrenteMobile["mcc_valor"];
                                    DateTime dataHora = movimentoContaCorrenteMobile["mcc_dataHora"];
                                    long? prcId = movimentoContaCorrenteMobile["prc_id"];
                                    long? fpagId = movimentoContaCorrenteMobile["fpg_id"];
                                    long? cpagId = movimentoContaCorrenteMobile["cpg_id"];
                                    decimal? valorDesconto = movimentoContaCorrenteMobile["mcc_valordesconto"];
                                    decimal? valorJuros = movimentoContaCorrenteMobile["mcc_valorjuros"];
                                    decimal? valorMulta = movimentoContaCorrenteMobile["mcc_valormulta"];
                                    string complemento = movimentoContaCorrenteMobile["mcc_complemento"];
                                    long? ctgId = movimentoContaCorrenteMobile["ctg_id"];
                                    bool mccEstornado = movimentoContaCorrenteMobile["mcc_estornado"];
                                    long? mccTransferencia = movimentoContaCorrenteMobile["mcc_transferencia"];

                                    // A non-null mcc_transferencia marks a transfer, which is
                                    // stored as AutoTransferencia with its complement unchanged.
                                    // All other movements are stored as Venda.
                                    if (mccTransferencia != null)
                                    {
                                        int entradaSaida = movimentoContaCorrenteMobile["mcc_entradasaida"];
                                        TipoMovimentoCaixa tipoMovimentoCaixa = TipoMovimentoCaixa.Saida;
                                        // mcc_entradasaida equal to 2 means an entry. Any other
                                        // value, including 1, is recorded as an exit.
                                        if (entradaSaida == 2)
                                            tipoMovimentoCaixa = TipoMovimentoCaixa.Entrada;
                                        MovimentoCaixa movimentoCaixaSaida = new MovimentoCaixa(controleCaixa.usu_id, controleCaixa.Id.Value, tipoMovimentoCaixa, OperacaoMovimentoCaixa.AutoTransferencia, valor, codigoNotaFiscal, prcId, dataHora, null, null, fpagId, cpagId, mccEstornado, valorDesconto, valorJuros, valorMulta, codigoMovimentoContaCorrente, complemento, ctgId, null, null, null);
                                        repoMovimentoCaixa.Incluir(movimentoCaixaSaida);
                                    }
                                    else
                                    {
                                        long? movimentoEstornado = movimentoContaCorrenteMobile["mcc_movimentoestornado"];
                                        int entradaSaida = movimentoContaCorrenteMobile["mcc_entradasaida"];
                                        TipoMovimentoCaixa tipoMovimentoCaixa = TipoMovimentoCaixa.Saida;
                                        if (entradaSaida == 2)
                                            tipoMovimentoCaixa = TipoMovimentoCaixa.Entrada;
                                        // The suffix is appended to the remote complement. A null
                                        // complement yields just the suffix, because string
                                        // concatenation treats null as empty.
                                        MovimentoCaixa movimentoCaixaSaida = new MovimentoCaixa(controleCaixa.usu_id, controleCaixa.Id.Value, tipoMovimentoCaixa, OperacaoMovimentoCaixa.Venda, valor, codigoNotaFiscal, prcId, dataHora, null, null, fpagId, cpagId, mccEstornado, valorDesconto, valorJuros, valorMulta, codigoMovimentoContaCorrente, (complemento + " (Registrado no MelbeTro)"), ctgId, null, null, null);
                                        repoMovimentoCaixa.Incluir(movimentoCaixaSaida);
                                    }
                                }
                            }
                            else
                            {
                                // The movement is already linked, so only the reversal flag is
                                // refreshed. The same false-to-true rule as above decides whether
                                // its id is queued.
                                var _estornado = movimentoCaixa.mvx_estornado;
                                movimentoCaixa.mvx_estornado = movimentoContaCorrenteMobile["mcc_estornado"];
                                repoMovimentoCaixa.Editar(movimentoCaixa);
                                if (movimentoCaixa.mvx_estornado && !_estornado)
                                    lstMovimentosContasCorresntesEstornar.Add(codigoMovimentoContaCorrente.Value);
                            }
                        }
                        // Second pass: for each newly reversed id, every remote movement whose
                        // mcc_movimentoestornado points to it is treated as its reversal
                        // counterpart. The loop scans the full remote list once per queued id.
                        if (lstMovimentosContasCorresntesEstornar.Count > 0)
                        {
                            foreach (var mccId in lstMovimentosContasCorresntesEstornar)
                            {
                                foreach (var movimentoEstornado in objMovimentosContasCorrentesMobile)
                                {
                                    // An item with a null mcc_movimentoestornado compares unequal
                                    // and is skipped.
                                    bool movimentoEstonado = movimentoEstornado["mcc_movimentoestornado"] == mccId;
                                    if(movimentoEstonado)
                                    {
                                        long? codigoMovimentoContaCorrente = movimentoEstornado["mcc_id"];
                                        bool _estornado = movimentoEstornado["mcc_estornado"];
                                        // Unlike the first pass, this lookup is not limited to the
                                        // open register. A reversal already stored under any
                                        // register is updated rather than inserted.
                                        var movimentoCaixa = repoMovimentoCaixa.Buscar(m => m.mcc_id == codigoMovimentoContaCorrente);
                                        if (movimentoCaixa == null)
                                        {
                                            decimal valor = movimentoEstornado["mcc_valor"];
                                            long? notaFiscalId = movimentoEstornado["ntf_id"];
                                            DateTime dataHora = movimentoEstornado["mcc_dataHora"];
                                            long? prcId = movimentoEstornado["prc_id"];
                                            long? fpagId = movimentoEstornado["fpg_id"];
                                            long? cpagId = movimentoEstornado["cpg_id"];
                                            decimal? valorDesconto = movimentoEstornado["mcc_valordesconto"];
                                            decimal? valorJuros = movimentoEstornado["mcc_valorjuros"];
                                            decimal? valorMulta = movimentoEstornado["mcc_valormulta"];
                                            string complemento = movimentoEstornado["mcc_complemento"];
                                            long? ctgId = movimentoEstornado["ctg_id"];
                                            int entradaSaidaMccMovimentoEstornado = movimentoEstornado["mcc_entradasaida"];

                                            TipoMovimentoCaixa tipoMovimentoCaixa = TipoMovimentoCaixa.Saida;
                                            if (entradaSaidaMccMovimentoEstornado == 2)
                                                tipoMovimentoCaixa = TipoMovimentoCaixa.Entrada;

                                            // The reversed original was linked or updated in the
                                            // first pass, so it is looked up by its mcc_id. Its
                                            // operation type is then copied to the reversal.
                                            var movimentoCaixaEstornado = repoMovimentoCaixa.Buscar(m => m.mcc_id == mccId);

                                            // The reversal keeps the remote entry/exit direction,
                                            // invoice and amounts, and takes the operation of the
                                            // movement it reverses. For example, a reversed Venda
                                            // produces a Venda reversal. The complement is stored
                                            // without the suffix used in the first pass.
                                            MovimentoCaixa movimentoCaixaSaida = new MovimentoCaixa(controleCaixa.usu_id, controleCaixa.Id.Value, tipoMovimentoCaixa, (OperacaoMovimentoCaixa)movimentoCaixaEstornado.mvx_operacaomovimento, valor, notaFiscalId, prcId, dataHora, null, null, fpagId, cpagId, _estornado, valorDesconto, valorJuros, valorMulta, codigoMovimentoContaCorrente, complemento, ctgId, null, null, null);
                                            repoMovimentoCaixa.Incluir(movimentoCaixaSaida);
                                        }
                                        else
                                        {
                                            // An existing reversal only receives the remote
                                            // reversal flag. Its other fields stay as stored
                                            // locally.
                                            movimentoCaixa.mvx_estornado = _estornado;
                                            repoMovimentoCaixa.Editar(movimentoCaixa);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Reached after all inserts and edits. Each repository call was applied on its
                    // own, so there is no single transaction around the run.
                    return true;
                }
                catch (Exception)
                {
                    // Any exception during processing is swallowed. Changes already written by
                    // earlier Incluir or Editar calls remain in place.
                    return false;
                }
            }
            else
                return false;
        }

        #endregion
    }
}
