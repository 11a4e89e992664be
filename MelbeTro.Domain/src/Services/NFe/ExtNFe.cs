using MelbeTro.Domain.Services.AssinaturaXml;

namespace MelbeTro.Domain.Services.NFe
{
    public static class ExtNFe
    {
        /// <summary>
        /// Assina o infNFe (referência #Id) com o certificado da configuração e guarda a assinatura
        /// na própria NF-e, que é devolvida. Sem Id, monta antes a chave de acesso dos campos do ide
        /// e do emitente, com o dígito verificador em cDV.
        /// </summary>
        public static Entities.NFe.NFe Assina(this Entities.NFe.NFe nfe, ConfiguracaoServico configuracaoServico)
        {
            if (string.IsNullOrEmpty(nfe.infNFe.Id))
            {
                var ide = nfe.infNFe.ide;
                string chave = ((int)ide.cUF).ToString("00") + ide.dhEmi.Substring(2, 2) + ide.dhEmi.Substring(5, 2) + (nfe.infNFe.emit.CNPJ ?? nfe.infNFe.emit.CPF).PadLeft(14, '0')
                    + ((int)ide.mod).ToString("00") + ide.serie.ToString("000") + ide.nNF.ToString("000000000") + (int)ide.tpEmis + ide.cNF;
                ide.cDV = Helpers.NFeHelper.CalcularDvChaveAcesso(chave);
                nfe.infNFe.Id = "NFe" + chave + ide.cDV;
            }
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
