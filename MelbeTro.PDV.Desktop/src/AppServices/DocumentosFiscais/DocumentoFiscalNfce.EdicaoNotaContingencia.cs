/*
 * Records the fiscal authority's answer for a note issued in contingency by queueing a POST of its
 * status, key, protocol and result as a pending sync record, then sending that record right away.
 */
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Protocolo;
using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using MelbeTro.PDV.Desktop.AppServices;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais
{
    public partial class DocumentoFiscalNfce : DocumentoFiscal
    {
        /// <summary>
        /// Only the first protocol entry of the return is read, so an empty protNFe fails at index
        /// 0.
        /// </summary>
        private void EditarNotaEmitidaEmContingencia(NotaFiscal _nota, retEnviNFe retorno)
        {
            // The property names here become the JSON keys of the request body.
            dynamic objetoEnviar = new
            {
                ntf_status = _nota.ntf_status,
                ntf_chavenfe = _nota.ntf_chavenfe,
                ntf_protocolonfe = _nota.ntf_protocolonfe,
                ntf_cstat = retorno.protNFe[0].infProt.cStat,
                ntf_xmotivo = retorno.protNFe[0].infProt.xMotivo,
                alertas = retorno.protNFe[0].infProt.mensagens
            };

            SincronizaDadosAppService sincronizaDadosAppService = new SincronizaDadosAppService();
            string parametrosAPI = Newtonsoft.Json.JsonConvert.SerializeObject(objetoEnviar);
            // The record pairs the endpoint, verb and serialized body with the note's Id under the
            // NotaFiscalContingencia label.
            SincronizacaoDadosPendentes sincronizacaoDadosPendentes = new SincronizacaoDadosPendentes(
                "NotaFiscal/EditarNotaContingencia"
                , "POST"
                , parametrosAPI
                , "NotaFiscalContingencia"
                , _nota.Id.Value
                , ""
                , null
                , false
                , false
                , 0
                , 0
            );

            // The record is included first and then sent by its Id.
            sincronizaDadosAppService.Incluir(sincronizacaoDadosPendentes);
            sincronizaDadosAppService.Enviar(sincronizacaoDadosPendentes.Id);
        }
    }
}
