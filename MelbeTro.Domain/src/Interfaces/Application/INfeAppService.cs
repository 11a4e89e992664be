/*
 * Declares NFe and NFCe operations per local: building the service configuration, status,
 * download, manifest, cancellation, correction letters, issuing notes, e-mailing them and storing
 * XML. Many results are typed object, so callers must inspect them at run time.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO;
using System.Collections.Generic;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INfeAppService
    {
        /// <summary>
        /// modeloDocumento defaults to 55 here, as in StatusServico and Cancelar.
        /// </summary>
        Services.NFe.ConfiguracaoServico ConfiguracaoServicoNFe(long localId, int modeloDocumento = 55, bool ambienteNacional = false);
        object StatusServico(long localId, int modeloDocumento = 55);

        bool DownloadNFe(long localId, string chaveNfe);
        object ManifestarNFe(long localId, MelbeTro.Domain.Enuns.TipoManifesto tipoManifesto, string chaveNFe, string justificativa = null);
        /// <summary>
        /// Takes no local, unlike Monitoramento(localId).
        /// </summary>
        void MonitoramentoNfe();
        object Monitoramento(long localId);
        object VerificarAmbiente(long codigoEmpresa, long codigoLocal);
        bool CancelarNfLS(long localId, long notaFiscalId);
        object Cancelar(long localId, string chaveNFe, string justificativaCancelamento, int modeloDocumento = 55);
    
        object EmitirCartaCorrecao(long localId, string chaveNFe, string textoCorrecao);
        object EmitirNotaDebitoCredito(Entities.NotaFiscal notaFiscal, Entities.NotaFiscalItem itensNota);
        /// <summary>
        /// Returns the typed retEnviNFe, unlike the object results of the other Emitir methods;
        /// listaParcelas is dynamic and may be omitted.
        /// </summary>
        Entities.NFe.Servicos.Autorizacao.retEnviNFe EmitirNota(NotaFiscal notaFiscal, List<NotaFiscalItem> itensNota, List<NotaFiscalFormaPgto> formaPagamentoNF, List<NfeCteReferenciada> notasReferenciadas, dynamic listaParcelas = null, string informacaoAdicionalFisco = null);

        /// <summary>
        /// NFCe and PDV issuing take the document as raw XML bytes.
        /// </summary>
        object EmitirNFCe(long codigoLocal, byte[] xmlNfce);

        object EmitirNFePdv(long codigoLocal, byte[] xmlNfe);
        /// <summary>
        /// Unlike Cancelar, this takes the protocolo explicitly and has no model parameter.
        /// </summary>
        object CancelarNfce(long localId, string chaveNfce, string protocolo, string justificativaCancelamento);
        
        bool EnviarNFeNFCePorEmail(long codigoLocal, DTO.API.EnviarEmailNFe dados);
        void SalvarXmlNfe(DTO.NFe.IncluirXmlNfeDTO dadosXml);
    }
}
