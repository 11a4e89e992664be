/*
 * The members have no explicit values, so they number from 0 in declaration order. Inserting a
 * member in the middle shifts every value after it.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Serviços da SEFAZ para a NF-e/NFC-e.
    /// </summary>
    public enum ServicoNFe
    {
        NfeStatusServico,
        NFeAutorizacao,
        NFeRetAutorizacao,
        NfeConsultaProtocolo,
        NfeInutilizacao,
        RecepcaoEventoCancelmento,
        RecepcaoEventoCartaCorrecao,
        RecepcaoEventoManifestacaoDestinatario,
        NFeDistribuicaoDFe,
        NfeConsultaCadastro
    }
}
