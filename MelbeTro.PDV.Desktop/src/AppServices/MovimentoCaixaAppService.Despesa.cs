/*
 * Records a cash-register expense received as a JSON string, saves it as a local cash movement and
 * queues a matching current-account entry for the cloud. The parsed fields fill the local
 * movement, which is saved through the repository. The same fields, plus the PDV's register
 * number, fill a current-account DTO. That DTO is serialized into a pending synchronization record
 * tied to the saved movement's Id, which is stored and then sent at once.
 */
using CefSharp;
using Newtonsoft.Json;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Domain.DTO.API;
using System;
using System.Web.Script.Serialization;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class MovimentoCaixaAppService
    {
        public void RegistrarDespesa(dynamic dadosDespesas)
        {
            var serializer = new JavaScriptSerializer();
            // JavaScriptSerializer turns a JSON object into a Dictionary<string, object>, so
            // reading any key below throws if that key is absent.
            dynamic despesaObj = serializer.Deserialize<dynamic>(dadosDespesas);
            // The management account arrives as a nested object, and its ctg_id feeds both the
            // cash movement and the DTO.
            dynamic contaGerencialObj = despesaObj["ctg"];

            var pdvAppService = new PdvAppService();
            // The PDV is read only for its register number, which is used in the fallback
            // description.
            Data.Local.Entidades.Pdv Pdv = pdvAppService.RetornaDadosPdv();

            Data.Local.Entidades.MovimentoCaixa movimentoCaixa = new Data.Local.Entidades.MovimentoCaixa();

            movimentoCaixa.usu_id = Program.DadosLogin.codigo;
            movimentoCaixa.mvx_datahoramovimento = DateTime.Parse(despesaObj["mcc_datahora"]);
            movimentoCaixa.ctx_id = despesaObj["ctx_id"];
            movimentoCaixa.mvx_operacaomovimento = (int)OperacaoMovimento.Despesa;
            movimentoCaixa.mvx_tipomovimento = (int)TipoMovimento.Caixa;
            movimentoCaixa.mvx_valormovimento = despesaObj["mcc_valor"];

            // Outros movimentos de despesa
            movimentoCaixa.notaFiscalId = null;
            movimentoCaixa.parcelaId = null;
            movimentoCaixa.fpg_id = null;
            movimentoCaixa.cpg_id = null;
            movimentoCaixa.ntf_id = null;
            movimentoCaixa.prc_id = null;

            movimentoCaixa.ctg_id = contaGerencialObj["ctg_id"];
            // A null or empty complement is stored locally as null, while the DTO below gets
            // generated text instead.
            movimentoCaixa.mvx_observacao = String.IsNullOrEmpty(despesaObj["mcc_complemento"]) == false ? despesaObj["mcc_complemento"] : null;

            // The movement is saved before its Id is read as the key of the pending
            // synchronization record.
            _repositorioMovimentoCaixa.Incluir(movimentoCaixa);

            MovimentoContaCorrente movimentoCorrenteDTO = new MovimentoContaCorrente();
            movimentoCorrenteDTO.mcc_datahora = Convert.ToDateTime(despesaObj["mcc_datahora"]);
            movimentoCorrenteDTO.mcc_entradasaida = 1; // 0 = Entrada e 1 = Saida
            movimentoCorrenteDTO.ctc_id = despesaObj["ctc_id"];
            movimentoCorrenteDTO.ctg_id = contaGerencialObj["ctg_id"];
            movimentoCorrenteDTO.pes_id = despesaObj["pes_id"];
            movimentoCorrenteDTO.mcc_valor = despesaObj["mcc_valor"];
            // For example, with no complement and register number 3, the text becomes "Despesa do
            // Caixa nº: 3".
            movimentoCorrenteDTO.mcc_complemento = String.IsNullOrEmpty(despesaObj["mcc_complemento"]) == false ? despesaObj["mcc_complemento"] : "Despesa do Caixa nº: " + Pdv.NroCaixa;
            movimentoCorrenteDTO.mcc_numerodocumento = despesaObj["mcc_numerodocumento"];
            movimentoCorrenteDTO.his_id = despesaObj["his_id"];

            #region Inclui o movimento da despesa pendente para enviar para a nuvem

            var sincronizaDadosAppService = new SincronizaDadosAppService();

            var dados = JsonConvert.SerializeObject(movimentoCorrenteDTO);
            // The pending record links the serialized DTO and its POST route to the local
            // MovimentoCaixa row through that row's Id.
            var sincronizacaoDadosPendente = new SincronizacaoDadosPendentes("MovimentoContaCorrente/IncluirLancamentoCaixa", "POST", dados, "MovimentoCaixa", (long)movimentoCaixa.Id, "mcc_id");

            sincronizaDadosAppService.Incluir(sincronizacaoDadosPendente);

            // Imediatamente enviar os dados para nuvem.
            sincronizaDadosAppService.Enviar(sincronizacaoDadosPendente.Id);

            #endregion
        }
    }
}
