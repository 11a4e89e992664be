using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Services.NFe
{
    public static class Auxiliar
    {
        /// <summary>
        /// Versão do leiaute como vai no atributo versao do XML, e.g. ve400 gives "4.00".
        /// </summary>
        public static string VersaoServicoParaString(this VersaoServico versao)
        {
            switch (versao)
            {
                case VersaoServico.ve100:
                    return "1.00";
                case VersaoServico.ve200:
                    return "2.00";
                case VersaoServico.ve310:
                    return "3.10";
                default:
                    return "4.00";
            }
        }

        /// <summary>
        /// Versão do serviço informado. Os eventos (cancelamento, carta de correção, manifestação)
        /// e a distribuição de DF-e têm leiaute próprio, sempre 1.00.
        /// </summary>
        public static string VersaoServicoParaString(ServicoNFe servico, VersaoServico? versao)
        {
            switch (servico)
            {
                case ServicoNFe.RecepcaoEventoCancelmento:
                case ServicoNFe.RecepcaoEventoCartaCorrecao:
                case ServicoNFe.RecepcaoEventoManifestacaoDestinatario:
                case ServicoNFe.NFeDistribuicaoDFe:
                    return "1.00";
                default:
                    return VersaoServicoParaString(versao ?? VersaoServico.ve400);
            }
        }
    }
}
