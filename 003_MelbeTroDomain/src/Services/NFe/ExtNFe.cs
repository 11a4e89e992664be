using MelbeTro.Domain.Services.AssinaturaXml;

namespace MelbeTro.Domain.Services.NFe
{
    public static class ExtNFe
    {
        /// <summary>
        /// Assina o infNFe (referência #Id) com o certificado da configuração e guarda a assinatura
        /// na própria NF-e, que é devolvida.
        /// </summary>
        public static Entities.NFe.NFe Assina(this Entities.NFe.NFe nfe, ConfiguracaoServico configuracaoServico)
        {
            var certificado = AssinaturaXml.CertificadoDigital.ObterDeArquivo(configuracaoServico.Certificado);
            nfe.Signature = null;
            nfe.Signature = Assinador.ObterAssinatura(nfe, nfe.infNFe.Id, certificado);
            return nfe;
        }

        public static string ObterXmlString(this Entities.NFe.NFe nfe)
        {
            return FuncoesXml.ClasseParaXmlString(nfe);
        }
    }
}
