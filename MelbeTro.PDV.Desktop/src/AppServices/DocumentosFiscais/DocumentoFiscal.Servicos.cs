/*
 * Builds the SEFAZ service settings from the local and configNfe fields that BuscarDadosPdv
 * loaded, so it relies on the constructor having found this PDV's data; modelo is cast straight to
 * ModeloDocumentoNFe.
 */
using System;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services.CertificadoDigital;
using MelbeTro.Domain.Services.NFe;

namespace MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais
{
    public partial class DocumentoFiscal
    {
        /// <summary>
        /// Configuração dos serviços da SEFAZ para a loja deste PDV: certificado A1 e ambiente do LocalConfigNFe,
        /// UF da loja e o modelo do documento (55 NF-e, 65 NFC-e).
        /// </summary>
        protected ConfiguracaoServico ConfiguracaoServicoNFe(int modelo, bool enviarParaAmbienteNacional)
        {
            // With no NF-e settings or no A1 certificate there is nothing to sign with, so it
            // throws before building anything.
            if (configNfe == null || configNfe.lcn_certificadoa1 == null)
                throw new Exception("Você não possui os parametros de emissor de NF-e configurados para este local");

            var certificado = new ConfiguracaoCertificado
            {
                tipoStore = TipoStore.From,
                tipoDestinoCertificado = TipoDestinoCertificado.Ernvio,
                arquivo = configNfe.lcn_certificadoa1,
                senha = configNfe.lcn_senhacertificado
            };

            // cUF is AN for the national environment; otherwise loc_uf is matched by member name
            // through Enum.Parse, which throws for text that names no EstadoIBGE member.
            // Authorization, its reply and the status service follow _versaoServico, while the
            // others stay at ve400.
            return new ConfiguracaoServico(certificado)
            {
                Certificado = certificado,
                cUF = enviarParaAmbienteNacional ? EstadoIBGE.AN : (EstadoIBGE)Enum.Parse(typeof(EstadoIBGE), local.loc_uf),
                tpAmb = (TipoAmbiente)configNfe.lcn_ambienteemissao,
                tpEmis = TipoEmissao.Normal,
                ModeloDocumento = (ModeloDocumentoNFe)modelo,
                VersaoNfeStatusServico = _versaoServico,
                VersaoNFeAutorizacao = _versaoServico,
                VersaoNFeRetAutorizacao = _versaoServico,
                VersaoNfeConsultaProtocolo = VersaoServico.ve400,
                VersaoRecepcaoEvento = VersaoServico.ve400,
                VersaoNfeInutilizacao = VersaoServico.ve400,
                DiretorioSchemas = AppDomain.CurrentDomain.BaseDirectory + "XsdNFe",
                TimeOut = 40000
            };
        }
    }
}
