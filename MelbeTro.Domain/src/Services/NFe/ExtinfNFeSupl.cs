using System;
using System.Configuration;
using System.Globalization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services.AssinaturaXml;
using MelbeTro.Domain.Services.NFe;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Servicos.InformacoesSuplementares
{
    /// <summary>
    /// Monta o conteúdo do QR Code e a URL de consulta da NFC-e (grupo infNFeSupl).
    /// </summary>
    public static class ExtinfNFeSupl
    {
        /// <summary>
        /// URL de consulta pública (ou do QR Code) da NFC-e da UF no ambiente. Cada UF publica as
        /// suas: vêm das configurações "NFCe.UrlConsulta.{UF}.{1|2}" e "NFCe.UrlQrCode.{UF}.{1|2}"
        /// (1 produção, 2 homologação); sem elas, "NFCe.UrlBase" + "/{UF}/consulta" ou "/{UF}/qrcode".
        /// </summary>
        public static string ObterUrl(infNFeSupl infNFeSupl, TipoAmbiente tipoAmbiente, EstadoIBGE estado, TipoUrlConsultaPublica tipoUrl,
            VersaoServico versaoServico, VersaoQrCode versaoQrCode)
        {
            string tipo = tipoUrl == TipoUrlConsultaPublica.UrlQrCode ? "QrCode" : "Consulta";
            string url = ConfigurationManager.AppSettings["NFCe.Url" + tipo + "." + estado + "." + (int)tipoAmbiente];
            if (string.IsNullOrEmpty(url))
            {
                string baseUrl = ConfigurationManager.AppSettings["NFCe.UrlBase"];
                if (string.IsNullOrEmpty(baseUrl))
                    throw new InvalidOperationException("A URL de " + tipo + " da NFC-e para " + estado + " não está configurada (NFCe.Url" + tipo + "." + estado + "." + (int)tipoAmbiente + ").");
                url = baseUrl.TrimEnd('/') + "/" + estado + "/" + tipo.ToLower();
            }
            return url;
        }

        /// <summary>
        /// Conteúdo do QR Code: a URL do QR Code da UF com o parâmetro p. Versão 2: chave|2|tpAmb|
        /// idToken|hash SHA-1 (com o CSC). Versão 3: chave|3|tpAmb, e na emissão em contingência
        /// off-line também dia da emissão|vNF|tipo e número do documento do destinatário|assinatura
        /// RSA-SHA1 desses dados com o certificado.
        /// </summary>
        public static string ObterUrlQrCode(infNFeSupl infNFeSupl, Entities.NFe.NFe nfe, VersaoQrCode versaoQrCode, string cIdToken, string csc,
            ConfiguracaoServico configuracaoServico)
        {
            var ide = nfe.infNFe.ide;
            string chave = nfe.infNFe.Id.Substring(3);
            string url = ObterUrl(infNFeSupl, configuracaoServico.tpAmb, configuracaoServico.cUF, TipoUrlConsultaPublica.UrlQrCode,
                VersaoServico.ve400, versaoQrCode);
            string parametros;

            if (versaoQrCode == VersaoQrCode.QrCodeVersao2)
            {
                string idToken = Convert.ToInt32(cIdToken).ToString();
                string dados = chave + "|2|" + (int)configuracaoServico.tpAmb + "|" + idToken;
                parametros = dados + "|" + CriptografiaHelper.Sha1(dados + csc).ToUpperInvariant();
            }
            else
            {
                parametros = chave + "|3|" + (int)configuracaoServico.tpAmb;
                if (configuracaoServico.tpEmis == TipoEmissao.ContingenciaOffLine)
                {
                    var dest = nfe.infNFe.dest;
                    string tipoDocumento = "", documento = "";
                    if (dest != null)
                    {
                        if (!string.IsNullOrEmpty(dest.CNPJ)) { tipoDocumento = "1"; documento = dest.CNPJ; }
                        else if (!string.IsNullOrEmpty(dest.CPF)) { tipoDocumento = "2"; documento = dest.CPF; }
                        else if (!string.IsNullOrEmpty(dest.idEstrangeiro)) { tipoDocumento = "3"; documento = dest.idEstrangeiro; }
                    }
                    string dia = DateTimeOffset.Parse(ide.dhEmi, CultureInfo.InvariantCulture).Day.ToString("00");
                    parametros += "|" + dia + "|" + nfe.infNFe.total.ICMSTot.vNF.ToString("0.00", CultureInfo.InvariantCulture) + "|" + tipoDocumento + "|" + documento;
                    var certificado = Services.AssinaturaXml.CertificadoDigital.ObterDeArquivo(configuracaoServico.Certificado);
                    parametros += "|" + Assinador.ObterAssinaturaPkcs1(certificado, parametros);
                }
            }

            return url + "?p=" + parametros;
        }
    }
}
