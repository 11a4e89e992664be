namespace MelbeTro.Helpers
{
    public static class DFeHelper
    {
        /// <summary>The 44-digit access key inside an infNFe Id ("NFe" + key); a bare key comes back as it is.</summary>
        public static string ExtrairChaveAcesso(this string id)
        {
            return TextoHelper.RetornaNumeros(id);
        }

        /// <summary>The document model of an access key (positions 21 and 22): "55" NF-e, "65" NFC-e.</summary>
        public static string RetornaModeloChaveAcessoDFe(string chaveAcesso)
        {
            return ExtrairChaveAcesso(chaveAcesso).Substring(20, 2);
        }
    }
}
