/*
 * Sends electronic-payment receipts to the remote API by storing each payload as a pending
 * synchronization record and then sending it at once. There are two independent paths. An
 * integration payment object is sent on its own, and only when the payment form's integration type
 * is 2. Card receipts are sent together with their parcel links in one DTO that also carries the
 * client, the amount paid, the receipt and the document control. Each path calls Incluir before
 * calling Enviar with that record's Id.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ParcelaAppService
    {
        /// <summary>
        /// Both paths are optional and chosen by which arguments are non-null. If
        /// recebimentosCartao is given, _cliente must be non-null, because its fields are read
        /// without a check.
        /// </summary>
        private void EnviaRecebimentoViaPagEletronicoParaApi(Pdv pdv, FormaPagamento formapgto, IntegraPagto _integraPagto = null, List<RecebimentoCartao> recebimentosCartao = null, Recibo _recibo = null, ControleDocumentoEletronico _ctrl = null, Cliente _cliente = null, decimal? _valorPago = 0)
        {
            SincronizaDadosAppService sincAppService = new SincronizaDadosAppService();
            SincronizacaoDadosPendentes sincPendente = new SincronizacaoDadosPendentes();
            string body = string.Empty;

            if (_integraPagto != null)
            {
                // Any other integration type, or a null one, skips the send even when
                // _integraPagto is supplied.
                if (formapgto.fpg_tipointegracao.HasValue && formapgto.fpg_tipointegracao.Value == 2) // integra pagto
                {
                    body = JsonConvert.SerializeObject(_integraPagto);

                    sincPendente = new SincronizacaoDadosPendentes(
                                "IntegraPagto/Incluir", "POST", body, nameof(IntegraPagto), _integraPagto.Id.Value, "imp_id");
                    sincAppService.Incluir(sincPendente);
                    sincAppService.Enviar(sincPendente.Id);
                }
            }

            if (recebimentosCartao != null)
            {
                RecebimentoParcelasCartaoDTO recebimentodto = new RecebimentoParcelasCartaoDTO();
                List<RecebimentoCartaoDTO> recebimentosCartaoDTO = new List<RecebimentoCartaoDTO>();
                RepositorioBase<RecebimentoCartaoParcela> _repositorioRecebimentoCartaoParcela = new RepositorioBase<RecebimentoCartaoParcela>(new BancoDados());
                var parcelasCartao = new List<RecebimentoCartaoParcela>();
                foreach (var recebimento in recebimentosCartao)
                {
                    var recdto = new RecebimentoCartaoDTO(recebimento);
                    // Parcel links come from the local database, matched by the receipt's own Id
                    // rather than taken from the passed objects. The list is replaced on each
                    // pass.
                    parcelasCartao = _repositorioRecebimentoCartaoParcela.Consultar(rcp => rcp.recebimentoCartaoId == recebimento.Id).ToList();
                    foreach (var parcela in parcelasCartao)
                    {
                        recdto.recebimentoCartaoParcela.Add(new RecebimentoCartaoParcelaDTO(parcela.prc_id, parcela.rcp_valor, parcela.rcp_valorjuros, parcela.rcp_valormulta, parcela.rcp_valordesconto, parcela.Id));
                    }

                    recebimentosCartaoDTO.Add(recdto);
                }

                recebimentodto.pes_id = _cliente.pes_id;
                recebimentodto.pes_nome = _cliente.pes_nome;
                recebimentodto.valorPago = _valorPago;
                recebimentodto.recebimentosCartaoDTO = recebimentosCartaoDTO;
                recebimentodto.recibo = _recibo;
                recebimentodto.controleDocumentoEletronico = _ctrl;

                // An empty recebimentosCartao list builds the DTO but sends nothing.
                if (recebimentosCartaoDTO.Count > 0)
                {
                    SincronizaDadosAppService sincDadosPendentesAppService = new SincronizaDadosAppService();

                    body = JsonConvert.SerializeObject(recebimentodto);

                    // The whole batch goes out as one record with entity id 0, so it is not tied
                    // to a single local row.
                    var sdp = new SincronizacaoDadosPendentes("ContasPagarReceber/GerarRecebimentoCartaoParcelaNew", "POST", body, "RecebimentoCartao", 0, "rcc_id");
                    sincDadosPendentesAppService.Incluir(sdp);
                    sincDadosPendentesAppService.Enviar(sdp.Id);
                }
            }
        }
    }
}
